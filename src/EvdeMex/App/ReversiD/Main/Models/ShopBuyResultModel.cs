/*
 * Wraps a purchase response by handing the whole node to ImmutableDistRewardsModel, which
 * DistRewards then exposes.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopBuyResultModel : AppModel
	{
		public ShopBuyResultModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableDistRewardsModel DistRewards { get; private set; }

		private void Parse(JSONNode node)
		{
			DistRewards = new ImmutableDistRewardsModel(node);
		}
	}
}
