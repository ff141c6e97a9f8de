namespace EvdeMex.App.ReversiD.Common.Views
{
    /// <summary>
    /// The colours of the game's texts, as 0xRRGGBB (ColorUtils.HexToColor reads them).
    /// </summary>
    public enum ReversidColor
    {
        BLACK = 0x000000,
        WHITE = 0xFFFFFF,
        PURE_WHITE = 0xFFFFFE,
        TITAN_WHITE = 0xF0F0FF,
        HEAVEN_WHITE = 0xFFFBEF,
        EVENT_WHITE = 0xFFF5F0,
        BATTLE_MENU = 0x3C2814,
        SERIF_BLACK = 0x1E1E1E,
        QRCODE_BLACK = 0x101010,
        QRCODE_EXPIRATIONDATE = 0xC83C28,
    }
}
