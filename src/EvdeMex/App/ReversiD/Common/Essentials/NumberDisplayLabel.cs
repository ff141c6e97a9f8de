/*
 * Label glyphs shown beside numbers, such as PT, RANKING, WIN, STREAK and a minus sign.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// 特殊なフォントで表示するときに使用する各文字を定義
    /// </summary>
    public enum NumberDisplayLabel
    {
        UNKNOWN,
        PT,
        RANKING,
        WIN,
        STREAK,
        MINUS,
    }
}
