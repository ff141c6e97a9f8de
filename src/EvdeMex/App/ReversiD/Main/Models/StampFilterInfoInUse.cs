/*
 * Filters stamps by the page of the in-use set they sit on, with three fixed page checkboxes.
 */
using System.Linq;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class StampFilterInfoInUse : AbstractFilterInfo<StampModel>
	{
		public StampFilterInfoInUse(string persistatnGroup) : base(persistatnGroup)
		{
			First = CreateFirst("使用中貼圖");
			var index = 0;
			// mTitleList is filled by its field initializer before this body runs, so three
			// entries are created.
			mTitleList.ForEach(page =>
			{
				SecondList.Add(CreateSecond(index));
				++index;
			});
		}
		
		public override List<StampModel> Filter(List<StampModel> stamps)
		{
			// チェックされたページのリストを作成
			var checkedPageList = new List<int>();
			GetCheckedIndexList().ForEach(index =>
			{
				checkedPageList.Add(index);
			});

			// 何もチェックされていない場合は、フィルターされない。元のリストを返してあげる。
			if (checkedPageList.Count == 0) return stamps;

			// フィルターしたリストを返す
			return stamps.Where(stamp =>
			{
				// Stamps without a SetIndex are never kept while any page is checked; the first
				// SetIndex element is the page, e.g. checking the second box keeps stamps with
				// SetIndex[0] equal to 1.
				if (stamp.SetIndex == null) return false;
				var currentPage = stamp.SetIndex[0];
				return checkedPageList.Contains(currentPage);
			}).ToList();
		}
		
		public override DisplayObject CreateTitleIcon()
		{
			return SelectMenuIconFactory.StampInUse();
		}
		
		public override DisplayObject CreateSecondIconAt(int index)
		{
			// Uses the same icon as the title for every page.
			return SelectMenuIconFactory.StampInUse();
		}
		
		protected override string GetPersistantKeySuffix(int index)
		{
			return mTitleList[index].ToString();
		}
		protected override string GetSecondTitle(int index)
		{
			return mTitleList[index].ToString();
		}

		private readonly List<string> mTitleList = new List<string>() { "頁1", "頁2", "頁3", };
	}
}
