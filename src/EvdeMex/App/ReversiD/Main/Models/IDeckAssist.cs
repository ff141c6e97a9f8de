/*
 * An assist on a deck: its cost, deck master and description, a check on a whole deck, and a check
 * on a single card swap that returns a reason.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface IDeckAssist
    {
        int AssistCost { get; }
        DeckMaster AssistDecKMaster { get; }
        string Description { get; }
        CardDisableReason SelectableCard(ICardDeck targetDeck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard);
        bool ValidateDeck(ICardDeck targetDeck);
    }
}
