/*
 * Rebuilds the evolution-item filter set, type filter first and rarity filter second, each time
 * the item type list is refreshed for the session. The type filter is recreated against the new
 * type list, and any types checked before the refresh are checked again. The rarity filter is
 * built once and reused, so its check state carries over. Both filters share one persistence
 * group.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class EvoItemFilterInfoList : FilterInfoList<EvoItemModel>
    {
        /// <summary>
        /// Group name given to both filters so their stored check states are kept together.
        /// </summary>
        private const string PERSISTENT_GROUP = "_evoitem_filter_";

        private EvoItemListModel mEvoItemList;
        private EvoItemFilterInfoType mTypeFilterInfo;
        private EvoItemFilterInfoRarity mRarityFilterInfo;

        public EvoItemFilterInfoList(EvoItemListModel evoItemList)
        {
            mEvoItemList = evoItemList;
        }

        /// <summary>
        /// Order matters here. Checked indices refer to the old TypeInfoList, so they are turned
        /// into type objects before UpdateTypeInfoListInSession can replace or reorder the list.
        /// </summary>
        public void UpdateTypeFilterInfoInSession(double now)
        {
            // Cleared so that each call leaves exactly the type filter and then the rarity filter,
            // without copies from earlier calls.
            mFilterList.Clear();

            // 現在のチェック状態を保持
            var holderCheckedTypeSet = new HashSet<IEvoItemTypeInfo>();
            if (mTypeFilterInfo != null)
            {
                var checkedIndexList = mTypeFilterInfo.GetCheckedIndexList();
                for (int i = 0; i < checkedIndexList.Count; i++)
                {
                    // The HashSet matches by the IEvoItemTypeInfo's equality, so a type is
                    // restored only if the refreshed list holds an equal object.
                    holderCheckedTypeSet.Add(mEvoItemList.TypeInfoList[checkedIndexList[i]]);
                }
            }
            
            mEvoItemList.UpdateTypeInfoListInSession(now);

            mTypeFilterInfo = new EvoItemFilterInfoType(mEvoItemList.TypeInfoList, PERSISTENT_GROUP);
            for (int i = 0; i < mEvoItemList.TypeInfoList.Count; ++i)
            {
                // 既にチェックを入れていた場合は、それを復元
                if (holderCheckedTypeSet.Contains(mEvoItemList.TypeInfoList[i]))
                {
                    mTypeFilterInfo.SecondList[i].Checked = true;
                }
            }
            AddFilterInfo(mTypeFilterInfo);

            // Created only on the first call, so later calls keep the rarity choices the user
            // already made.
            if (mRarityFilterInfo == null)
            {
                mRarityFilterInfo = new EvoItemFilterInfoRarity(PERSISTENT_GROUP);
            }

            AddFilterInfo(mRarityFilterInfo);
        }
    }
}
