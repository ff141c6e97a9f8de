namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Skill filters of the card box.
    /// </summary>
    public enum CardFilterType
    {
        SAME_SKILL,
        SAME_COMBO_SKILL,
        SAME_TRIBE_FAIRY,
    }
}
