/*
 * Deck-assist rule of type NORMAL with a fixed title, a cost limit and no description; it relies
 * entirely on the base checks.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class NormalDeckAssistModel : AbstractDeckAssistModel
    {
        public NormalDeckAssistModel(int assistCost) : base(assistCost)
        {
            Type = DeckAssistType.NORMAL;
            Name = "通常";
        }
    }
}
