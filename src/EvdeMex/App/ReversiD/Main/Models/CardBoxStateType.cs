namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Which card box a state shows.
    /// </summary>
    public enum CardBoxStateType
    {
        UNKNOWN,
        NORMAL,
        REINFORCE,
        SAME_SKILL,
        EVOLUTION_NEED_ITEM,
    }
}
