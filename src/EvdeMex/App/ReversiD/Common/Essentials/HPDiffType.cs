/*
 * LESSER and GREATER are 1 and 2; the default 0 is UNKNOWN.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// ＨＰの差が表示される際に増えたのか減ったのかを保持するenum
    /// </summary>
    public enum HPDiffType
    {
        UNKNOWN,
        LESSER,
        GREATER
    }
}
