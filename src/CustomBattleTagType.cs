/// <summary>
/// Tags a custom battle with one of four serializable values, numbered from 1 to 4.
/// </summary>
[System.Serializable]
public enum CustomBattleTagType
{
    NONE    = 1,
    FUN     = 2,
    EARNEST = 3,
    SPECIAL = 4,
}
