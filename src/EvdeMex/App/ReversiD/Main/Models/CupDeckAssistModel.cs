/*
 * Deck-assist rule for cup decks: it sets the CUP type and a fixed title, and hands the cost limit
 * and description to the shared base checks.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CupDeckAssistModel : AbstractDeckAssistModel
    {
        public CupDeckAssistModel(int assistCost, string description) : base(assistCost, description)
        {
            Type = DeckAssistType.CUP;
            Name = "カップ戦";
        }
    }
}
