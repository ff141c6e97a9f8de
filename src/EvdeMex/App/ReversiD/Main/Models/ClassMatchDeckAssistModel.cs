/*
 * Deck-assist rule for class-match decks: it marks the CLASS_MATCH type, sets a fixed title and
 * passes the cost limit and description to the base checks.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class ClassMatchDeckAssistModel : AbstractDeckAssistModel
    {
        public ClassMatchDeckAssistModel(int assistCost, string description) : base(assistCost, description)
        {
            Type = DeckAssistType.CLASS_MATCH;
            Name = "クラスマッチ";
        }
    }
}
