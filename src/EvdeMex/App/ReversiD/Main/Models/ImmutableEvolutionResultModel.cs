/*
 * Pairs the card as it was before an evolution with the evolved card parsed from the response
 * node. It also keeps optional before/after counts of the normal and reinforce cards still
 * available.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableEvolutionResultModel : AppModel
	{
		public ImmutableCardModel BeforeCard { get; private set; }

		public MutableCardModel EvolutionCard { get; private set; }

		public ImmutableBeforeAfterModel<int> CurrentNormalCard { get; private set; }

		public ImmutableBeforeAfterModel<int> CurrentReinforceCard { get; private set; }

		public ImmutableEvolutionResultModel(ImmutableCardModel beforeCard, JSONNode node)
		{
			this.Parse(beforeCard, node);
		}

		protected void Parse(ImmutableCardModel beforeCard, JSONNode node)
		{
			// The before card is wrapped in a new ImmutableCardModel instead of being stored as
			// the passed reference.
			this.BeforeCard = new ImmutableCardModel(beforeCard);
			this.EvolutionCard = new MutableCardModel(node);

			// Each count model is built only when its _before key validates; otherwise the
			// property stays null, so readers must check for null.
			if (AppModel.ValidateJSONValue(node, "curr_normal_card_before") == true)
			{
				this.CurrentNormalCard = new ImmutableBeforeAfterModel<int>(node, "curr_normal_card", 0);
			}
			if (AppModel.ValidateJSONValue(node, "curr_reinforce_card_before") == true)
			{
				this.CurrentReinforceCard = new ImmutableBeforeAfterModel<int>(node, "curr_reinforce_card", 0);
			}
		}
	}
}
