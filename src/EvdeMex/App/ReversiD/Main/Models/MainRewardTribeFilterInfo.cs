/*
 * Filters battles by the tribes of their main reward: each option stands for one tribe, and a
 * battle is kept when any checked tribe appears among its main reward tribes. Option indexes line
 * up across the tribe list, the title list, the option icons and the persistence key suffixes.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class MainRewardTribeFilterInfo<U> : AbstractFilterInfo<U> where U : ITribeFilterable
    {
        /// <summary>
        /// Position in this list is the option index, so mTitleList, the icons and the key suffixes
        /// depend on this order.
        /// </summary>
        readonly List<TribeFilter> mTribeList = new List<TribeFilter>
        {
            TribeFilter.GOD,
            TribeFilter.DEMON,
            TribeFilter.DRAGON,
            TribeFilter.OTHER
        };

        readonly List<string> mTitleList = new List<string>
        {
            "神屬性",
            "魔屬性",
            "龍屬性",
            "其他"
        };

        public MainRewardTribeFilterInfo(string persistatnGroupName) : base(persistatnGroupName)
        {
            First = CreateFirst("主要報酬");
            var index = 0;
            // Adds one option per tribe, passing its running index 0 to 3.
            mTribeList.ForEach(tribe => {
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public override List<U> Filter(List<U> battles)
        {
            List<TribeFilter> tribeList = null;
            var checkedIndexList = GetCheckedIndexList();
            if (checkedIndexList.Count == 0) {
                tribeList = new List<TribeFilter>();
            } else {
                tribeList = new List<TribeFilter>();
                checkedIndexList.ForEach(index => {
                    tribeList.Add(mTribeList[index]);
                });
            }

            // With nothing checked no filtering happens, and the same list instance that came in
            // is returned.
            if (tribeList.Count == 0)
            {
                return battles;
            }

            // Example: with GOD and DRAGON checked, a battle whose main reward tribes hold only
            // DEMON is dropped, while one holding DRAGON is kept.
            var list = battles.FindAll(battle => {
                return tribeList.Any(tribe => {
                    return battle.MainRewardTribes.Contains(tribe);
                });
            });
            return list;
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.MainReward();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.TribeFilterAt(mTribeList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return mTribeList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index];
        }
    }
}
