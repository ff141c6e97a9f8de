/*
 * Holds the card shop items parsed from a node's card array for one shop type, offering indexed
 * access, enumeration and the subset purchasable at a given time.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;


using Parse = EvdeMex.App.ReversiD.Common.Models.AppModel;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/**
	 * @brief INTERFACE.json > card_set/{card_set_type}/コレクション/pickup の下
	 */
	public class ShopItemCardListModel : AppModel, IEnumerable
	{
		public ShopItemCardListModel(ShopType shopType, JSONNode node)
		{
			// Set before Parse so an overriding Parse can already read the shop type.
			TargetShopType = shopType;
			Parse (node);
		}
		
		/** auto property反映済み */
		public ShopType TargetShopType { get; private set; }
		/** 存在するかどうか */
		public bool Exist { get { return Count > 0; } }
		/** 数 */
		public int Count { get { return mList.Count; } }
		/** アクセス */
		public IShopItem this[int index] { get { return mList [index]; } }
		/** 列挙 */
		public IEnumerator GetEnumerator ()
		{
			return new ListEnumerator<IShopItemCard>(mList);
		}
		
		/** 購入可能リスト */
		public List<IShopItemCard> GetPurchasableList(double unixtime)
		{
			var list = new List<IShopItemCard>();
			// Keeps list order and calls UpdateSaleInfo only on items that pass, so sale info on
			// filtered-out items stays as it was.
			foreach (IShopItemCard item in mList) {
				if (item.Purchasable (unixtime)) {
					item.UpdateSaleInfo ();
					list.Add (item);
				}
			}
			return list;
		}
		
		/* *** protected *** */

		protected virtual void Parse(JSONNode node)
		{
			// A null node leaves the list empty, so Exist is false.
			if (node == null) return;
			var ary = node ["card"].AsArray;
			
			//>>ゲームコモンで利用出来る形式に変える。
			foreach(var childJson in ary) 
			{
				//---作る
				mList.Add(new ShopItemCardModel(childJson));
			}
		}
		protected List<IShopItemCard> mList = new List<IShopItemCard> ();
	}
}
