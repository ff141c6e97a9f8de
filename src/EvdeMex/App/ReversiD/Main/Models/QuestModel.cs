/*
 * Builds the quest state from one JSON node: a bonus list taken from its "bonus" entry and a
 * battle area list built from the whole node. Parse then fills DisplayAreaList from the area list,
 * giving the shared bonus list to each area that is not a bonus area. UpdateAll refreshes every
 * area and rebuilds the bonus list against the clock's current time. The count properties only
 * pass through values held by the area list.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 冒险模式，步骤1区域/阶段，步骤2单元/组，步骤3对战
    /// </summary>
    public class QuestModel : AppModel
    {
        /// <summary>
        /// 冒险的奖励
        /// </summary>
        private ImmutableBonusListModel mBonusList;

        public QuestModel(JSONNode node)
        {
            Parse(node);
        }
		
		/// <summary>
		/// 所有区域都清空了
        /// </summary>
		public bool IsQuestAllCleared
		{
			// Uses <= so that a cleared count equal to or above the total counts as fully cleared.
			get { return (BattleAreaList.MaxAreaCount <= BattleAreaList.ClearedAreaCount); }
		}

        /// <summary>
        /// 区域
        /// </summary>
		public BattleAreaListModel BattleAreaList { get; private set; }
		
		/// <summary>
		/// 展示区域
        /// 冒险的第一阶段，挑战中区域就是这个
        /// Displayed (Unlocked and Not delivered) battle area
        /// </summary>
		public List<BattleAreaModel> DisplayAreaList { get; private set; }

		/// <summary>
		/// 最新的区域
        /// 挑战阶段的区域标签，第一阶段或者已通关所有区域后是区域1
        /// </summary>
		public BattleAreaModel LatestBattleArea
		{
			// Throws when DisplayAreaList is empty, since index 0 must exist.
			get { return DisplayAreaList[0]; }
		}

        /// <summary>
        /// 当前奖励
        /// </summary>
		public List<IBonus> CurrentBonusList
		{
			// Returns only the bonuses in session at the list's target time, which is set when the
			// list is built or rebuilt.
			get { return mBonusList.List; }
		}

        /// <summary>
        /// 区域总数
        /// </summary>
		public int MaxAreaCount
		{
			get { return BattleAreaList.MaxAreaCount; }
		}

        /// <summary>
        /// 已清空个数
        /// </summary>
		public int ClearedAreaCount
		{
			get { return BattleAreaList.ClearedAreaCount; }
		}

		public void UpdateAll()
		{ 
			foreach(BattleAreaModel area in BattleAreaList){
				area.UpdateAll();
			}
			// This is a new list object; areas given the old list in Parse are not handed the new
			// one here.
			mBonusList = mBonusList.CreateNewList(APIClock.Instance.Now);
        }

        private void Parse(JSONNode node)
        {
			// Built before the area loop because that loop hands this list to areas. A null node
			// gives an empty list.
			mBonusList = new ImmutableBonusListModel(APIClock.Instance.Now, node == null ? null : node["bonus"]);

            BattleAreaList = new BattleAreaListModel(node);

            DisplayAreaList = new List<BattleAreaModel>();
            foreach (BattleAreaModel area in BattleAreaList)
            {
                BattleAreaModel copiedArea = area;
				// Bonus areas keep their own list; every other area shares the quest bonus list.
				if (!area.IsBonusArea) {
					copiedArea.SetBonusList(mBonusList);
				}
                DisplayAreaList.Add(copiedArea);
            }
        }
    }
}
