/*
 * Plain value holder pairing a symbol card id with a serial number and text.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// シンボルカードの情報を保持するためのクラス
    ///</summary>
    public struct CardSymbol
    {
        public string Id;
        public int SerialNumber;
        public string Text;
    }
}
