/*
 * Deck-assist rule for tower decks: it sets the TOWER type and a fixed title, and hands the cost
 * limit and description to the shared base checks.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class TowerDeckAssistModel : AbstractDeckAssistModel
    {
        public TowerDeckAssistModel(int assistCost, string description) : base(assistCost, description)
        {
            Type = DeckAssistType.TOWER;
            Name = "白の塔";
        }
    }
}
