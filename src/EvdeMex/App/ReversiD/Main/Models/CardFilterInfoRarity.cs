/*
 * Filters cards by rarity, with six fixed items from S+ down to C. mTypeList and mTitleList are
 * parallel by index.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoRarity : AbstractFilterInfo<ImmutableCardModel>
    {
        readonly List<RarityType> mTypeList = new List<RarityType> { RarityType.S_plus, RarityType.S, RarityType.A_plus, RarityType.A, RarityType.B, RarityType.C };
        readonly List<string> mTitleList = new List<string> { "S+", "S", "A+", "A", "B", "C" };

        public CardFilterInfoRarity(string persistatnGroup) : base(persistatnGroup)
        {
            this.First = CreateFirst("稀有度");
            var index = 0;
            mTitleList.ForEach((rarity) =>
            {
                // All six items are always allowed to show, and indices run from 0 to 5 in the
                // order of mTypeList.
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var typeList = new List<RarityType>();
            GetCheckedIndexList().ForEach((index) => typeList.Add(mTypeList[index]));
            // When nothing is checked, the input list itself is returned unchanged rather than
            // copied.
            if (typeList.Count == 0) {
                return allCards;
            }
            var filteredList = new List<ImmutableCardModel>();
            // The results are concatenated per checked rarity, in the order GetCheckedIndexList
            // gives. For example, checked indices [1, 3] give all S cards followed by all A cards.
            typeList.ForEach((type) => filteredList.AddRange(CardBoxMultiFilterHelper.FilterRarity(allCards, type)));
            return filteredList;
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.Rarity();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.RarityAt(mTypeList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The suffix is the enum name, such as "S_plus", not the display title "S+".
            return mTypeList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index];
        }
    }
}
