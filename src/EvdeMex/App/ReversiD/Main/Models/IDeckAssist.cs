using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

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
