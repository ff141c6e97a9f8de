/*
 * Age range model whose monthly amount can be changed after parsing.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class MutablePurchaseAgeRangeModel : ImmutablePurchaseAgeRangeModel
	{
		public MutablePurchaseAgeRangeModel(JSONNode node)
			:
			base(node)
		{

		}

		public void ChangeMonthlyAmount(int newValue)
		{
			this.MonthlyAmount = newValue;
		}
	}
}
