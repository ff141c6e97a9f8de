/*
 * A routine that ends on its first step: MoveNext stops it and returns false without touching any
 * child.
 */
namespace EvdeMex.App.ReversiD.Utils
{
    /// <summary>
    /// 何も実行しないルーチン
    /// </summary>
    internal class EmptyRoutine : Routine2
    {
        internal EmptyRoutine()
        {
        }

        public override bool MoveNext()
        {
            _isRunning = false;
            return false;
        }
    }
}
