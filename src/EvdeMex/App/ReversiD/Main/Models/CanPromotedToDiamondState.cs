namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Whether the class match player can be promoted to diamond.
    /// </summary>
    public enum CanPromotedToDiamondState
    {
        IMPOSSIBLE,
        POSSIBLE,
        SHORT_EMBLEM,
        OUT_OF_CLASS,
    }
}
