/*
 * Keeps the event shop items from a node's event array in two lists of separate instances: one
 * full list and one purchasable list that is narrowed on each update.
 */
using SimpleJSON;
using System.Collections.Generic;
using Parse = EvdeMex.App.ReversiD.Common.Models.AppModel;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/**
	 * @brief INTERFACE.json > card_set/{card_set_type}/イベント collectionの下
	 */
	public class ShopItemEventListModel : Common.Models.AppModel
	{
		public ShopItemEventListModel(JSONNode node)
		{
			Parse(node);
		}

		/** 購入可能リスト */
		public List<IShopItemEvent> UpdatePurchasableList(double unixtime, IShopItemEvent purchasedEvent = null)
		{
			var purchasableList = new List<IShopItemEvent>();
			foreach(IShopItemEvent item in mPurchasableEventList)
			{
				if(item.Purchasable(unixtime))
				{
					// Only the item whose GoodsId equals the purchased one is marked, and only if
					// it is still purchasable at the given time.
					if (purchasedEvent != null && item.GoodsId == purchasedEvent.GoodsId) item.Purchased();
					item.UpdateSaleInfo();
					purchasableList.Add(item);
				}
			}

			// 購入可能リストを新しく作り替え
			// ・購入した
			// ・放送時間外になった
			// この２条件を満たしたイベントは、購入可能リストから削除
			mPurchasableEventList = new List<IShopItemEvent>(purchasableList);
			return mPurchasableEventList; 
		}

		private void Parse(JSONNode node)
		{
			if (Common.Models.AppModel.ValidateJSONValue(node, "event"))
			{
				var ary = node["event"].AsArray;
				foreach (var childJson in ary)
				{
					// 全リストは購入できたか判定したいので、別のインスタンスを作っておきます
					ShopItemEventModel eventModel = new ShopItemEventModel(childJson);
					mAllEventList.Add(eventModel);

					// 購入リストには、先ほどと同じ条件(allEventList)で作ります。
					mPurchasableEventList.Add(new ShopItemEventModel(childJson));
				}
			}
		}

		// 全リスト(まだ毎ないといみかもしれないので、リストはキープしておきます)
		private List<IShopItemEvent> mAllEventList = new List<IShopItemEvent>();

		// イベントリスト(購入可能リスト)
		private List<IShopItemEvent> mPurchasableEventList = new List<IShopItemEvent>();
	}
}
