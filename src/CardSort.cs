/// <summary>
/// Sort orders of the card lists (kept by UserPrefs as their int value).
/// </summary>
public enum CardSort
{
    GETTIME,
    RARITY,
    COST,
    LEVEL,
    HP,
    ATTACK,
    PLUS,
    SKILL1,
    SKILL2,
    SKILL_AND_COMBO,
    ELEMENT,
    TYPE,
    FAVORITE,
    REF_NO,
    ROOT_CARD_ID,
    EVENT_NOTIFICATION,
    PURCHASE_FROM_TIME,
    PURCHASE_TO_TIME,
    PURCHASE_REVERSE_COIN_PRICE,
}
