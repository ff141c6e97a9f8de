namespace EvdeMex.App.ReversiD
{
    /// <summary>
    /// Term of a battle schedule, from the server's "term".
    /// </summary>
    public enum BattleScheduleTerm
    {
        UNKNOWN,
        PREPARATION,
        ENTRY,
        BATTLE,
        TOTALIZATION,
        RESULT,
        TRUCE,
    }
}
