/*
 * A cost cut tied to a card, with its rarity and an int type.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface IDeckCostCut
    {
        ImmutableCardModel Card { get; }
        int CostCut { get; }
        Rarity Rarity { get; }
        int Type { get; }
    }
}
