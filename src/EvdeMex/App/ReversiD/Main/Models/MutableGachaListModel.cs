/*
 * Adds one thing to the gacha list: the ability to replace its purchase sale list after parsing.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class MutableGachaListModel : ImmutableGachaListModel
	{
		public MutableGachaListModel(JSONNode node)
			: base(node)
		{
		}

		public void ChangePurchaseSaleList(ImmutablePurchaseSaleListModel newSaleList)
		{
			PurchaseSaleList = newSaleList;
		}
	}
}
