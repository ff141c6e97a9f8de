/// <summary>
/// Recommended entry rule: NONE at 0 or a rank-lower limit at 1.
/// </summary>
public enum RecommendEntryRuleType
{
    NONE = 0,

    RECOMMEND_RANK_LOWER = 1,   //推薦ランク以下
}
