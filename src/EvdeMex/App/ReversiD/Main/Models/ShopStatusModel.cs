/*
 * Gathers the shop's state from one response: the purchase sale list, a status read from the
 * shop_status and shop_status_message keys, the VC item list and the event coins under
 * "event_coin". All of it is read once in the constructor; only PurchaseSaleList can be replaced
 * afterwards.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopStatusModel : AppModel
	{
		private EventCoinListModel mEventCoinList;

		public ShopStatusModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutablePurchaseSaleListModel PurchaseSaleList { get; private set; }
	
		public IStatus Status { get; private set; }

		public ImmutableVCItemListModel VCItemList { get; private set; }

		public EventCoinModel GetCurrentEventCoin(double now)
		{
			if (mEventCoinList == null)
			{
				return null;
			}
			// The time is passed straight through, and the coin list decides which coin is
			// current.
			return mEventCoinList.GetCurrentEventCoin(now);
		}

		public void ChangePurchaseSaleList(ImmutablePurchaseSaleListModel newSaleList)
		{
			PurchaseSaleList = newSaleList;
		}

		private void Parse(JSONNode node)
		{
			PurchaseSaleList = new ImmutablePurchaseSaleListModel(node);
			Status = new StatusModel("shop_status", "shop_status_message", node);
			VCItemList = new ImmutableVCItemListModel(node);
			mEventCoinList = new EventCoinListModel(node["event_coin"]);
		}
	}
}
