namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// What changed during an evolution screen.
    /// </summary>
    public enum EvolutionStatusDirtyType
    {
        OTHER,
        EVOLUTION_SUCCESS,
    }
}
