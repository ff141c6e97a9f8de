/*
 * Builds the stamp filter list with the in-use filter first and the how-to-get filter second, both
 * under one PlayerPrefs group, then applies the given checked positions.
 */
using System.Collections.Generic;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public static class StampFilterFactory
	{
		public static FilterInfoList<StampModel> Create(
			StampSetModel stampSet,
			List<  List<int> > checkedList
		)
		{
			string filterName = "_stamp_filter_";
			FilterInfoList<StampModel> list = new FilterInfoList<StampModel>();
			
			list.AddFilterInfo(new StampFilterInfoInUse(filterName));
			list.AddFilterInfo(new StampFilterInfoHowToGet(filterName, stampSet.StampCategoryList));
			
			list.RestoreByCheckedList(checkedList);
			
			return list;
		}
	}
}
