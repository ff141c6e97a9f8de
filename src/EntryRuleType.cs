/// <summary>
/// Entry rules: NONE, then upper, lower and between bounds for rank and class.
/// </summary>
public enum EntryRuleType
{
    NONE = 0,

    //ランク
    RANK_UPPER = 1,
    RANK_LOWER = 2,
    RANK_BETWEEN = 3,

    //クラス
    CLASS_UPPER = 4,
    CLASS_LOWER = 5,
    CLASS_BETWEEN = 6,
}
