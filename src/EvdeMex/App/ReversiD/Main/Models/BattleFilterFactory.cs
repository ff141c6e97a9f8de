/*
 * Builds a filter list holding a single main-reward tribe filter, then restores which of its
 * options are checked from a nested list of checked indexes.
 */
using EvdeMex.App.ReversiD.Main.Interfaces;

using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public static class BattleFilterFactory
	{
        public static FilterInfoList<T> CreateFilterList<T>(List<List<int>> checkedList) where T : ITribeFilterable
        {
            var list = new FilterInfoList<T>();
            list.AddFilterInfo(new MainRewardTribeFilterInfo<T>(null));
            list.RestoreByCheckedList(checkedList);
            return list;
        }
	}
}
