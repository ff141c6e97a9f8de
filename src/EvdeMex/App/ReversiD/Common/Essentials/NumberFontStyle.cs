/*
 * Number font weights: default, bold or italic.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    // 数字フォント定義
    public enum NumberFontStyle
    {
        DEFAULT,
        BOLD,
        ITALIC
    }
}
