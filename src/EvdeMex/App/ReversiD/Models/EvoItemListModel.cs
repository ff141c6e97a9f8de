/*
 * Keeps the owned evolution items in three views: mOriginalItems in server order, mItems as the
 * filtered and sorted working list, and mIdedItems keyed by id. All three share the same item
 * objects, so counts merged from a sale show in every view. ResetFilterAndSort rebuilds mItems
 * from the original order.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class EvoItemListModel : AppModel
	{
		private List<EvoItemModel> mOriginalItems;
		private List<EvoItemModel> mItems;
		private Dictionary<string, EvoItemModel> mIdedItems;
		private EvoItemTypeInfoListModel mTypeInfoList;

		public EvoItemListModel(JSONNode node)
		{
			Parse(node);
		}

		public IEvoItemTypeInfoList TypeInfoList
		{
			get { return mTypeInfoList; }
		}

		public int Count
		{
			get { return mItems.Count; }
		}

		public EvoItemModel this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					return null;
				}
				return mItems[index];
			}
		}

		public void MergeSaleResult(EvoItemSaleResultModel result)
		{
			for (var i = 0; i < result.ResultItems.Count; i++)
			{
				var resultItem = result.ResultItems[i];
				EvoItemModel item;
				// Looking up by id finds items even after they were filtered out of mItems; ids
				// not in the list are ignored.
				if (mIdedItems.TryGetValue(resultItem.Id, out item))
				{
					item.Count = resultItem.Count.After;
				}
			}
		}

		public void FilterPurchasableItems(double now)
		{
			var i = 0;
			// The index advances only when an item is kept, because RemoveAt shifts the next item
			// into slot i; with [a, b, c] and b not purchasable, b is removed at i = 1 and c moves
			// to 1 to be checked next.
			while (i < mItems.Count)
			{
				if (mItems[i].Purchasable(now))
				{
					mItems[i].UpdateSaleInfo();
					i++;
				}
				else
				{
					mItems.RemoveAt(i);
				}
			}
		}

		public void FilterItemsInSession(double now)
		{
			var i = 0;
			while (i < mItems.Count)
			{
				if (mItems[i].IsInSession(now))
				{
					i++;
				}
				else
				{
					mItems.RemoveAt(i);
				}
			}
		}

		public void SetFilter(System.Func<List<EvoItemModel>, List<EvoItemModel>> filter)
		{
			// The filter may return the same list or a new one; mOriginalItems stays untouched
			// either way.
			mItems = filter(mItems);
		}

		public void SetSort(EvolutionItemSort sort)
		{
			switch (sort)
			{
				case EvolutionItemSort.RARITY:
					// LINQ ordering is stable and each chain ends with Order, the parse index, so
					// two rarity-5 items of the same type keep their response order.
					mItems = mItems
							.OrderByDescending(item => item.Rarity)
							.ThenBy(item => mTypeInfoList.GetTypeOrder(item.TypeStr))
							.ThenBy(item => item.Order)
							.ToList();
					break;
				case EvolutionItemSort.TYPE:
					mItems = mItems
							.OrderBy(item => mTypeInfoList.GetTypeOrder(item.TypeStr))
							.ThenByDescending(item => item.Rarity)
							.ThenBy(item => item.Order)
							.ToList();
					break;
				case EvolutionItemSort.NEW:
					mItems = mItems
							.OrderByDescending(item => item.FromTime)
							.ThenByDescending(item => item.Rarity)
							.ThenBy(item => mTypeInfoList.GetTypeOrder(item.TypeStr))
							.ThenBy(item => item.Order)
							.ToList();
					break;
				default:
					// Nothing to do.
					break;
			}
		}

		public void ResetFilterAndSort()
		{
			// A copy, so later in-place removals leave mOriginalItems whole.
			mItems = new List<EvoItemModel>(mOriginalItems);
		}

		public void UpdateTypeInfoListInSession(double now)
		{
			var typeStrsInSession = new HashSet<string>();
			// Scans the original items rather than mItems, so earlier filters do not hide a type.
			for (var i = 0; i < mOriginalItems.Count; i++)
			{
				if (mOriginalItems[i].IsInSession(now))
				{
					typeStrsInSession.Add(mOriginalItems[i].TypeStr);
				}
			}
			mTypeInfoList.UpdateInSession(typeStrsInSession);
		}

		private void Parse(JSONNode node)
		{
			mOriginalItems = new List<EvoItemModel>();
			mItems = new List<EvoItemModel>();
			mIdedItems = new Dictionary<string, EvoItemModel>();
			if (ValidateJSONValue(node, "evoitem"))
			{
				var items = node["evoitem"].AsArray;
				for (var i = 0; i < items.Count; i++)
				{
					var item = new EvoItemModel(items[i], i);
					mOriginalItems.Add(item);
					mItems.Add(item);
					mIdedItems[item.Id] = item;
				}
			}
			mTypeInfoList = new EvoItemTypeInfoListModel(node);
		}
	}
}
