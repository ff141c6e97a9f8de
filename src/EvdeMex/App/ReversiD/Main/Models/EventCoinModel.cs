/*
 * Parses one event-coin campaign from JSON: its names, help link, held coin count and active
 * period, plus the goods sold for that coin. Each goods entry becomes a card, evolution-item or
 * coin shop model according to its goods type, and every one inherits the campaign's period.
 * Callers ask for the items purchasable now, filtered by item type, and can overwrite the held
 * count after a balance change.
 */
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class EventCoinModel : Common.Models.AppModel, IEventCoin
	{
		public EventCoinModel(JSONNode node)
		{
			Parse(node);
		}

		/** イベントコインID */
		public string EventCoinId { get; private set; }

		/** イベント名 */
		public string EventName { get; private set; }

		/** ゴールド表記 */
		public string CoinName { get; private set; }

		/** ヘルプURL */
		public string DescURL { get; private set; }

		/** 所持数 */
		public long EventCoin { get; private set; }

		/** 開始日 */
		public double FromTime { get; private set; }

		/** 終了日 */
		public double ToTime { get; private set; }
		
		/** 指定時間が期間内にかどうか */
		public bool IsInSession(double now)
		{
			return APIClock.IsInSession(FromTime, ToTime, now);
		}

		/** 購入可能リスト */
		public List<IShopItem> GetPurchasableItemList(double unixtime, List<ShopItemType> filterList)
		{
			var list = new List<IShopItem>();
			// A null filter yields an empty list rather than every item; an empty filter does the
			// same, because Contains never matches.
			if (filterList == null)
				return list;

			foreach (IShopItem item in mItems)
			{
				if (item.Purchasable(unixtime) && filterList.Contains(item.GetItemType()))
				{
					// Sale info is refreshed only for items that pass both the time check and the
					// type filter.
					item.UpdateSaleInfo();
					list.Add(item);
				}
			}
			return list;
		}

		public void UpdateEventCoinCount(long newCount)
		{
			EventCoin = newCount;
		}

		// マスターを解析する
		private void Parse(JSONNode node)
		{
			EventCoinId = AppModel.ParseJSONValue<string>(node, "event_coin_id", string.Empty);
			EventName   = AppModel.ParseJSONValue<string>(node, "event_name", string.Empty);
			CoinName    = AppModel.ParseJSONValue<string>(node, "coin_name", string.Empty);
			DescURL     = AppModel.ParseJSONValue<string>(node, "desc_url", string.Empty);
			EventCoin   = AppModel.ParseJSONValue<long>(node, "event_coin", 0);
			FromTime    = AppModel.ParseJSONValue<double>(node, "from_time", 0);
			// FromTime and ToTime must be set before ParseGoods runs, since it copies them into
			// each goods entry.
			ToTime      = AppModel.ParseJSONValue<double>(node, "to_time", 0);

			// goods/カード
			ParseGoods(node["goods"].AsArray);
		}

		// カードマスターを解析する
		private void ParseGoods(JSONArray ary)
		{
			if(ary == null) return;

			foreach(var item in ary)
			{
				// json にはなかった値をアドする
				item["from_time"].AsDouble = FromTime;
				item["to_time"].AsDouble = ToTime;

				// タイプを取得し、モデルを生成後、JSON を食わせて Parse する
				var type = AppModel.ParseEnum<ShopItemType>(item, "goods_type",ShopItemType.UNKNOWN);
				IShopItem addItem = null;
				switch(type)
				{
					case ShopItemType.CARD:
						addItem = new ShopItemCardModel(item);
						break;

					case ShopItemType.EVOITEM:
						addItem = new EvdeMex.App.ReversiD.Models.EvoItemModel(item, 0);
						break;

					case ShopItemType.GOLD:
					case ShopItemType.REVERSE_COIN:
					case ShopItemType.BATTLE_COIN:
						addItem = new ShopItemCoinModel(item, type);
						break;
				}
				// Goods types outside the cases above, including UNKNOWN, are skipped.
				if(addItem != null) mItems.Add(addItem);
			}
		}

		// INTERFACE.json > goods/カード
		private List<IShopItem> mItems = new List<IShopItem>();
	}
}
