public enum TabContent
{
    /// <summary>
    /// Explicit values 1 to 5 give each tab a fixed number. Zero is UNKNOWN.
    /// </summary>
    UNKNOWN        = 0,

    CARD_BOX       = 1, //カード図鑑
    SHOP           = 2, //ショップ
    PVP_BATTLE     = 3, //対人戦
    GACHA          = 4, //ガチャ
    MENU           = 5, //メニュー
}
