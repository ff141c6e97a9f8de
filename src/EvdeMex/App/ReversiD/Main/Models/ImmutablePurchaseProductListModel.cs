/*
 * Builds a price-sorted list of purchasable products from one of two sources. One source is a
 * server JSON array. The other is the store data returned by SDKWrapper, filtered against the
 * comma-separated sale IDs in StaticData. The int constructor keeps every listed sale ID when
 * label is 0, or otherwise only the product whose ID equals label.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 購入商品リスト(変更不可)
	/// </summary>
	public class ImmutablePurchaseProductListModel : AppModel, IEnumerable
	{
		protected List<MutablePurchaseProductModel> mList;

		public ImmutablePurchaseProductListModel(JSONArray node)
		{
			this.Parse(node);
		}

		public ImmutablePurchaseProductListModel(int label)
		{
			this.mList = new List<MutablePurchaseProductModel>();

			// Each entry must be an integer, since int.Parse below throws on any other text.
			string[] saleVCIDs = StaticData.Instance.SaleVCID.Split(new string[]{ "," }, System.StringSplitOptions.None);

			JSONNode node = SDKWrapper.Instance.GetIAPData();

			if (label == 0) {
				this.mList = new List<MutablePurchaseProductModel> ();
				for (int i = 0; i < node.Count; i++) {
					// The numeric ID is what remains after the fixed product-ID prefix is removed;
					// int.Parse throws if anything non-numeric is left.
					int id = int.Parse (((string)node [i] ["ProductID"]).Replace ("com.obneto.gon.item", string.Empty));

					// If the store data lists an ID more than once, only its first entry is kept.
					if (this.mList.Find (p => p.Id == id) != null) {
						continue;
					}

					for (int j = 0; j < saleVCIDs.Length; j++) {
						if (int.Parse (saleVCIDs [j]) == id) {
							this.mList.Add (new MutablePurchaseProductModel (id, (string)node [i] ["ProductName"], string.Empty, int.Parse ((string)node [i] ["ProductPrice"]), (string)node [i] ["ProductContent"], 0));
							break;
						}
					}
				}
			} else {
				this.mList = new List<MutablePurchaseProductModel> ();
				for (int i = 0; i < node.Count; i++) {
					int id = int.Parse (((string)node [i] ["ProductID"]).Replace ("com.obneto.gon.item", string.Empty));

					if (this.mList.Find (p => p.Id == id) != null) {
						continue;
					}

					// Stops at the first match, so this branch yields at most one product.
					if (id == label) {
						this.mList.Add (new MutablePurchaseProductModel (id, (string)node [i] ["ProductName"], string.Empty, int.Parse ((string)node [i] ["ProductPrice"]), (string)node [i] ["ProductContent"], 0));
						break;
					}
				}
			}

			// OrderBy is stable, so products with equal prices keep their store-data order.
			var list = this.mList.OrderBy(p => p.Price);
			this.mList = list.ToList();
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public ImmutablePurchaseProductModel this[int index] 
		{
			get { return this.mList[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<MutablePurchaseProductModel>(this.mList);
		}

		public override string ToString()
		{
			return string.Format("[ImmutablePurchaseProductListModel: NumOfProducts={0}]", this.Count);
		}

		protected void Parse(JSONArray node)
		{
			this.mList = new List<MutablePurchaseProductModel>();
			foreach (JSONNode nd in node)
			{
				this.mList.Add(new MutablePurchaseProductModel(nd));
			}

			// Same ascending price order as the store-data constructor.
			var list = this.mList.OrderBy(p => p.Price);
			this.mList = list.ToList();
		}
	}
}
