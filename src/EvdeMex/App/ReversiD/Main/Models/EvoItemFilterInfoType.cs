/*
 * Filters evolution items by type, with one persisted option per entry in the type info list it is
 * given. Checked options become a set of TypeStr values, and items are kept when their TypeStr is
 * in that set. Option labels, persistence keys and icons all come from the same list entry at the
 * option's index.
 */
using pumpkin.display;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class EvoItemFilterInfoType : AbstractFilterInfo<EvoItemModel>
    {
        /// <summary>
        /// Held by reference and paired by index with SecondList. The option count is fixed at
        /// construction, so a refreshed list needs a new instance, which is what
        /// EvoItemFilterInfoList builds.
        /// </summary>
        private IEvoItemTypeInfoList mEvoItemTypeInfoList;

        public EvoItemFilterInfoType(IEvoItemTypeInfoList evoItemTypeInfoList, string persistatnGroup) : base(persistatnGroup)
        {
            First = CreateFirst("類型");
            mEvoItemTypeInfoList = evoItemTypeInfoList;
            for (var i = 0; i < mEvoItemTypeInfoList.Count; ++i)
            {
                SecondList.Add(CreateSecond(i));
            }
        }

        /// <summary>
        /// With nothing checked, the input list is returned as is. If the checked types have
        /// TypeStr values "A" and "B", only items whose TypeStr is "A" or "B" are kept.
        /// </summary>
        public override List<EvoItemModel> Filter(List<EvoItemModel> items)
        {
            var checkedIndexList = GetCheckedIndexList();
            if (checkedIndexList.Count == 0)
            {
                return items;
            }

            var typeHashSet = new HashSet<string>();
            for (var i = 0; i < checkedIndexList.Count; ++i)
            {
                typeHashSet.Add(mEvoItemTypeInfoList[checkedIndexList[i]].TypeStr);
            }

            var result = new List<EvoItemModel>();
            for (var i = 0; i < items.Count; ++i)
            {
                if (typeHashSet.Contains(items[i].TypeStr))
                {
                    result.Add(items[i]);
                }
            }

            return result;
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.ItemType();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            EvolutionItemType evoItemType = mEvoItemTypeInfoList[index].Type;
            // The icon is built for the entry's EvolutionItemType at a size of 66.
            return IconFactory.EvoItem(evoItemType, 66f);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The label is the persistence key suffix, so a renamed label no longer finds its
            // saved check state.
            return mEvoItemTypeInfoList[index].Label;
        }

        protected override string GetSecondTitle(int index)
        {
            return mEvoItemTypeInfoList[index].Label;
        }
    }
}
