/*
 * One card per tribe through the indexer, plus a test for whether a card is present.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IHelper
    {
        ImmutableCardModel this[Tribe tribe] { get; }
        bool IsExist(ImmutableCardModel card);
    }
}
