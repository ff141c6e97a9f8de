namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// State of an area or stage, from the server's "flag".
    /// </summary>
    public enum BattleFlag
    {
        UNKNOWN,
        NEW,
        CLEARED,
        LOCKED,
        YOU,
    }
}
