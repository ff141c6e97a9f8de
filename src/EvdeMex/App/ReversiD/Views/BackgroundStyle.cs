/*
 * These are the background kinds. NON_USER is listed first, so it is the enum's default value, 0.
 */
namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// 背景の種類。NON_USER は背景を変えないことを表す。
    /// </summary>
    public enum BackgroundStyle
    {
        NON_USER,
        PATTERN_BROWN,
        PATTERN_RED,
        WHITE,
        BLACK,
        EVENT,
        GOD,
        DEMON,
        DRAGON,
        DEBUG
    }
}
