/*
 * Cost-only assist rule of type MAX_COST with no description; its title is a fixed prefix followed
 * by AssistCost, so a cost of 30 gives the prefix plus 30.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class MaxCostAssistModel : AbstractDeckAssistModel
    {
        public MaxCostAssistModel(int assistCost) : base(assistCost)
        {
            Type = DeckAssistType.MAX_COST;
            Name = "コスト" + AssistCost;
        }
    }
}
