/*
 * Decks of one DeckType, indexed as CardDeckModel and counted by DeckCount.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardDeckList : IEnumerable
    {
        CardDeckModel this[int index] { get; }
        int DeckCount { get; }
        DeckType Type { get; }
    }
}
