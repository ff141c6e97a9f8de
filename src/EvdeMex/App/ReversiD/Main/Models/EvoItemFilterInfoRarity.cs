/*
 * Filters evolution items by rarity with three persisted options labelled with one to three stars.
 * Option index i stands for rarity i + 1, and the star labels double as the keys under which check
 * state is stored.
 */
using pumpkin.display;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class EvoItemFilterInfoRarity : AbstractFilterInfo<EvoItemModel>
    {
        /// <summary>
        /// Index i is rarity i + 1. These strings are also the persistence key suffixes, so
        /// changing them drops any saved check state.
        /// </summary>
        private static readonly string[] RARITY_LABELS = new string[]
        {
            "★",
            "★★",
            "★★★"
        };

        public EvoItemFilterInfoRarity(string persistatnGroup) : base (persistatnGroup)
        {
            First = CreateFirst("稀有度");
            for (var i = 0; i < RARITY_LABELS.Length; ++i)
            {
                SecondList.Add(CreateSecond(i));
            }
        }

        /// <summary>
        /// With nothing checked, the input list is returned as is. Checking indices 0 and 2 keeps
        /// items of rarity 1 and 3.
        /// </summary>
        public override List<EvoItemModel> Filter(List<EvoItemModel> items)
        {
            var checkedIndexList = GetCheckedIndexList();
            if (checkedIndexList.Count == 0)
            {
                return items;
            }

            var rarityHashSet = new HashSet<int>();
            for (var i = 0; i < checkedIndexList.Count; ++i)
            {
                rarityHashSet.Add(checkedIndexList[i] + 1); // レアリティは1スタート
            }

            var result = new List<EvoItemModel>();
            for (var i = 0; i < items.Count; ++i)
            {
                if (rarityHashSet.Contains(items[i].Rarity))
                {
                    result.Add(items[i]);
                }
            }

            return result;
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.ItemRarity();
        }

        /// <summary>
        /// Every option uses the same generic rarity icon.
        /// </summary>
        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.ItemRarity();
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return RARITY_LABELS[index];
        }

        protected override string GetSecondTitle(int index)
        {
            return RARITY_LABELS[index];
        }
    }
}
