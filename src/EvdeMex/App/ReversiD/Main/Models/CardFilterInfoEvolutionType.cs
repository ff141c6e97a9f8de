/*
 * Filters cards by evolution type, with two fixed items, NORMAL and COMBAT. mList and mTitleList
 * are parallel by index, so index 0 is NORMAL with the first title and index 1 is COMBAT with the
 * second.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoEvolutionType : AbstractFilterInfo<ImmutableCardModel>
    {
        /// <summary>
        /// Adding an entry here requires a matching title at the same position in mTitleList, or
        /// GetSecondTitle will go out of range.
        /// </summary>
        readonly List<EvolutionType> mList = new List<EvolutionType> { EvolutionType.NORMAL, EvolutionType.COMBAT };
        readonly List<string> mTitleList = new List<string> { "進化可能", "鬥化可能" };

        public CardFilterInfoEvolutionType(string persistatnGroup) : base(persistatnGroup)
        {
            this.First = CreateFirst("進化・鬥化可能");
            var index = 0;
            mList.ForEach((tribe) =>
            {
                // Both items are always allowed to show.
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var typeList = new List<EvolutionType>();
            // Checked indices become EvolutionType values, and the list is passed to the helper
            // even when it is empty.
            GetCheckedIndexList().ForEach((index) => typeList.Add(mList[index]));
            return CardBoxMultiFilterHelper.FilterByEvolutionType(allCards, typeList);
        }

        public override DisplayObject CreateTitleIcon()
        {
            // The title icon is fixed to the NORMAL evolution icon, whatever is selected.
            return SelectMenuIconFactory.EvolutionTypeAt(EvolutionType.NORMAL);
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.EvolutionTypeAt(mList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The suffix is the enum name, for example "COMBAT", so renaming an enum member
            // changes its saved key.
            return mList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index];
        }
    }
}
