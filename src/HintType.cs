/// <summary>
/// Hint categories; MAIN is 1, so BATTLE, PVP and QUEST follow as 2, 3 and 4.
/// </summary>
public enum HintType
{
    ALL = 0,
    MAIN = 1,
    BATTLE,
    PVP,
    QUEST,
}
