namespace EvdeMex.App.ReversiD.Main
{
    /// <summary>
    /// How the items of a select menu are checked.
    /// </summary>
    public enum CheckableType
    {
        UNKNOWN,
        CHECKBOX,
        RADIO,
        EXCLUSIVE_CHECK,
    }
}
