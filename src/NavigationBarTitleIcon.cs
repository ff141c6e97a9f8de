/// <summary>
/// Navigation bar title icons; after CARD_BOX = 2 the rest count up, so CUSTOM_BATTLE ends at 17.
/// </summary>
public enum NavigationBarTitleIcon {
    UNKNOWN = 0,
    NONE = 1,
    CARD_BOX = 2,
    GACHA,
    MENU,
    EVENT,
    CLASS_MATCH,
    QUEST,
    SHOP,
    MISSION,
    GIFTBOX,
    STOCKDECK,
    FAVORITE,
    PRACTICE,
    VS_PLAYER,
    VS_CPU,
    OTHELLOTO,
    CUSTOM_BATTLE,
}
