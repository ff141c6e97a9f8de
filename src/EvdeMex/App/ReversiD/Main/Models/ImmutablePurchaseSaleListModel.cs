/*
 * Collects purchase sales from a response: first the entries under "sale", then, if a
 * "structure_pack" object exists, its settings and its own sales appended to the same list.
 * Callers can index, count, enumerate or filter by product type and current purchasability.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePurchaseSaleListModel : AppModel, IEnumerable
	{
		public ImmutablePurchaseSaleListModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// Created at the start of Parse even when the node is null, so Count and the indexer are
		/// safe on an empty result.
		/// </summary>
		private List<ImmutablePurchaseSaleModel> mList;

		public int Count
		{
			get { return mList.Count; }
		}

		public bool StructureSetEnabled
		{
			get;
			private set;
		}

		public double StructureSetLatestTime
		{
			get;
			private set;
		}

		public string StructureSetAssetBundle
		{
			get;
			private set;
		}

    public ImmutablePurchaseSaleModel this[int index]
		{
			get { return mList[index]; }
		}

		/// <summary>
		/// True when at least one VC-type sale is in its time window and has remaining purchases.
		/// </summary>
		public bool ExistPurchasableVCNow()
		{
			return GetPurchasableProductListNow(SakashoProductType.VC).Count > 0;
		}

		/// <summary>
		/// Builds a fresh list on each call. It keeps the stored order and holds only sales whose
		/// type matches and whose IsPurchasableNow is true.
		/// </summary>
		public List<ImmutablePurchaseSaleModel> GetPurchasableProductListNow(SakashoProductType type)
		{
			var productList = new List<ImmutablePurchaseSaleModel>();
			foreach (var sale in mList)
			{
				if (sale.Type == type && sale.IsPurchasableNow())
				{
					productList.Add(sale);
				}
			}
			return productList;
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutablePurchaseSaleModel>(mList);
		}

		private void Parse(JSONNode node)
		{
			mList = new List<ImmutablePurchaseSaleModel>();

			if (node == null)
			{
				return;
			}

			foreach (JSONNode saleNode in node["sale"].AsArray)
			{
				mList.Add(new ImmutablePurchaseSaleModel(saleNode));
			}

			// Runs after the regular sales, so structure pack sales always sit after them in the
			// list.
			ParseStructurePack(node["structure_pack"]);
		}

		private void ParseStructurePack(JSONNode node)
		{
			// When the key is absent, StructureSetEnabled stays false and the other structure
			// fields keep their defaults.
			if (node == null)
			{
				return;
			}

			StructureSetEnabled = true;
			StructureSetLatestTime = ParseJSONValue<double>(node, "latest_time", 0);
			// The asset bundle name gets "_top" appended. For example, "pack01" becomes
			// "pack01_top", and a missing value becomes just "_top".
			StructureSetAssetBundle = ParseJSONValue<string>(node, "assetbundle", string.Empty) + "_top";

			foreach (JSONNode saleNode in node["sale"].AsArray)
			{
				mList.Add(new ImmutablePurchaseSaleModel(saleNode));
			}
		}
	}
}
