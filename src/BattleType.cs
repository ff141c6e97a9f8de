/// <summary>
/// Kind of a battle area.
/// </summary>
public enum BattleType
{
    UNKNOWN,
    QUEST,
    CPU_EVENT,
    TOWER,
    CUP,
    COLOSSEUM,
    BWMATCH,
    CUSTOM_BATTLE,
}
