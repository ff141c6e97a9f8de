/// <summary>
/// Sort keys for evolution items: rarity, type or new, valued 0 to 2.
/// </summary>
public enum EvolutionItemSort
{
    RARITY = 0,
    TYPE = 1,
    NEW = 2,
}
