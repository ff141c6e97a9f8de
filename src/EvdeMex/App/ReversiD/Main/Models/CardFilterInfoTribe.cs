/*
 * Filters cards by tribe, with three fixed items: GOD, DEMON and DRAGON. mTribeList and mTitleList
 * are parallel by index.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoTribe : AbstractFilterInfo<ImmutableCardModel>
    {
        readonly List<Tribe> mTribeList = new List<Tribe> { Tribe.GOD, Tribe.DEMON, Tribe.DRAGON };
        readonly List<string> mTitleList = new List<string> { "神屬性", "魔屬性", "龍屬性" };

        public CardFilterInfoTribe(string persistatnGroup) : base(persistatnGroup)
        {
            this.First = CreateFirst("屬性");
            var index = 0;
            mTribeList.ForEach((tribe) =>
            {
                // Each tribe gets one item that is always allowed to show, with indices 0 to 2.
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var tribeList = new List<Tribe>();
            // Unlike the rarity and skill filters, this does not handle an empty selection itself.
            // An empty tribe list goes straight to FilterByTribe.
            GetCheckedIndexList().ForEach((index) => tribeList.Add(mTribeList[index]));
            return CardBoxMultiFilterHelper.FilterByTribe(allCards, tribeList);
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.Tribe();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.TribeAt(mTribeList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The suffix is the tribe's enum name, such as "DRAGON".
            return mTribeList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index];
        }
    }
}
