/// <summary>
/// How a custom battle is looked for: recommended list, search by conditions, or by id.
/// </summary>
public enum BattleSearchType
{
    RECOMMEND,
    SEARCH,
    ID,
}
