/*
 * Filters stamps by how they were obtained, with one checkbox per stamp category in the order of
 * the category list it is given.
 */
using System.Linq;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class StampFilterInfoHowToGet : AbstractFilterInfo<StampModel>
	{
		public StampFilterInfoHowToGet(string persistatnGroup, List<StampCategory> stampCategoryList) : base(persistatnGroup)
		{
			// The stored list must keep its order, since every index in this class refers back to
			// it.
			mStampCategoryList = stampCategoryList;
			First = CreateFirst("取得方法");
			var index = 0;
			mStampCategoryList.ForEach(title =>
			{
				SecondList.Add(CreateSecond(index));
				++index;
			});
		}
		
		public override List<StampModel> Filter(List<StampModel> stamps)
		{
			// チェックされたカテゴリIDのリストを作成
			var checkedCategoryList = new List<int>();
			GetCheckedIndexList().ForEach(index =>
			{
				// Maps checked positions to category Ids, e.g. checking the second entry keeps
				// stamps whose CategoryId equals the Id of the list's second category.
				checkedCategoryList.Add(mStampCategoryList[index].Id);
			});

			// 何もチェックされていない場合は、フィルターされない。元のリストを返してあげる。
			if (checkedCategoryList.Count == 0) return stamps;

			// フィルターしたリストを返す
			return stamps.Where(stamp =>
			{
				return checkedCategoryList.Contains(stamp.CategoryId);
			}).ToList();
		}
		
		public override DisplayObject CreateTitleIcon()
		{
			return SelectMenuIconFactory.StampHowToGet();
		}
		public override DisplayObject CreateSecondIconAt(int index)
		{
			var category = mStampCategoryList[index];
			return SelectMenuIconFactory.StampCategory(category.TypeId);
		}
		protected override string GetPersistantKeySuffix(int index)
		{
			// Saved state is keyed by the label text, so a changed label reads back as unchecked.
			return mStampCategoryList[index].Label.ToString();
		}
		protected override string GetSecondTitle(int index)
		{
			return mStampCategoryList[index].Label.ToString();
		}

		private List<StampCategory> mStampCategoryList;
	}
}
