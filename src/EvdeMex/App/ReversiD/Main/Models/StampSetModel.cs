/*
 * Builds the stamp collection from one node: the stamp list, the category list and the set layout.
 * The stamp list is filled first, because set parsing looks stamps up in it by id and writes each
 * match's SetIndex. UpdateStampSetIndexes can later overwrite those indexes from a dictionary
 * keyed by the same StampModel instances.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class StampSetModel : AppModel
	{
		List<StampModel> mStampList;
		List<StampCategory> mCategories;

		/// <summary>
		/// [0] is the number of sets and [1] is the most ids found in any one set; for example,
		/// sets of 2, 4 and 3 ids give {3, 4}.
		/// </summary>
		int[] mSetCount = new int[]{0, 0};

		public StampSetModel(JSONNode node)
		{
			Parse(node);
		}

		public List<StampModel> StampList {
			get {
				return mStampList;
			}
		}

		public List<StampCategory> StampCategoryList {
			get {
				return mCategories;
			}
		}

		public int[] SetCount {
			get {
				return mSetCount;
			}
		}

		public int GetStampTotalCount()
		{
			return mStampList.Count;
		}

		public int GetStampCount()
		{
			// Counts only stamps with a positive get time.
			return mStampList.Where(stamp => stamp.IsGet).Count();
		}

		/// <summary>
		/// A null dictionary does nothing. Stamps that are not keys in the dictionary keep their
		/// current SetIndex.
		/// </summary>
		public void UpdateStampSetIndexes(Dictionary<StampModel, int[]> orderedIndexes)
		{
			if (orderedIndexes == null)
			{
				return;
			}

			for (int i = 0, length = mStampList.Count; i < length; i++)
			{
				var st = mStampList[i];
				int[] index = null;
				if (orderedIndexes.TryGetValue(st, out index))
				{
					st.SetIndex = index;
				}
			}
		}

		void Parse(JSONNode node)
		{
			mStampList = new List<StampModel>();
			var stampContainer = node["stamp"];
			if (stampContainer != null)
			{
				for (int i = 0, length = stampContainer.Count; i < length; i++)
				{
					var itemNode = stampContainer[i];
					var stamp = new StampModel(itemNode);
					mStampList.Add(stamp);
				}
			}

			mCategories = new List<StampCategory>();
			var stampCategoryContainer = node["stamp_category"];
			if (stampCategoryContainer != null)
			{
				for (int i = 0, length = stampCategoryContainer.Count; i < length; i++)
				{
					var itemNode = stampCategoryContainer[i];
					var stamp = new StampCategory(itemNode);
					mCategories.Add(stamp);
				}
			}

			var stampSetNode = node["stamp_set"];
			if (stampSetNode != null)
			{
				mSetCount[0] = stampSetNode.Count;
				// A set without stamp_id is skipped, but it still counts toward mSetCount[0].
				for (int i = 0; i < mSetCount[0]; i++)
				{
					var itemNode = stampSetNode[i]["stamp_id"];
					if (itemNode == null)
					{
						continue;
					}

					mSetCount[1] = Mathf.Max(itemNode.Count, mSetCount[1]);
					for (int j = 0, length2 = itemNode.Count; j < length2; j++)
					{
						var stampId = itemNode[j];
						if (stampId == null)
						{
							continue;
						}

						// Linear search by id. If two stamps share an id, only the first gets the
						// index, and an id listed in several sets ends up with the position it was
						// last found at.
						var stampModel = mStampList.Find(s => s.Id == stampId.Value);
						if (stampModel != null)
						{
							// For example, the third id in the second set gives {1, 2}.
							stampModel.SetIndex = new int[] { i, j };
						}
					}
				}
			}
		}


	}
}
