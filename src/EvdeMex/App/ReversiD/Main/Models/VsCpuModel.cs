/*
 * Keeps the event worlds parsed from the node's "event" array, plus the quest bonus list and quest
 * notification flag read from "quest". Lookups filter the worlds by whether the clock is inside
 * each world's time window. UpdateAll and UpdateBattleArea pass updates down to every world.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Event mode.
    /// 活动模式
    /// </summary>
	public class VsCpuModel : AppModel {
        /// <summary>
        /// Set here rather than in Parse so the list exists even when Parse returns early on a null
        /// node.
        /// </summary>
        private List<BattleWorldModel> mWorldList = new List<BattleWorldModel>();
			
		public VsCpuModel(JSONNode node)
		{
			Parse(node);
		}

        /// <summary>
        /// 冒险的日常奖励
        /// </summary>
        public ImmutableBonusListModel QuestBonusList { get; private set; }
		
		/// <summary>
		/// Gets a value indicating whether quest notification is enabled.
		/// </summary>
		/// <value><c>true</c> if quest notification is enabled; otherwise, <c>false</c>.</value>
		public bool QuestNotificationEnabled { get; private set; }
		
		public void UpdateAll()
		{ 
			foreach(BattleWorldModel model in mWorldList){
				model.UpdateAll();
			}
		}
		
		public List<BattleAreaModel> GetWorldListInSession()
		{
			// Cast<BattleAreaModel>() re-types each in-session world so callers get a list of
			// battle areas.
			return mWorldList.Where(i => APIClock.Instance.IsInSession(i.FromTime, i.ToTime)).Cast<BattleAreaModel>().ToList();
		}
		
		public BattleWorldModel GetActiveWorldFromId(string battleId)
		{
			// LastOrDefault picks the last in-session match in "event" array order and returns
			// null when nothing matches. A world matches on its own id or on any area inside it.
			return mWorldList.LastOrDefault(world => {
				bool inSession = APIClock.Instance.IsInSession(world.FromTime, world.ToTime);
				if (!inSession) {
					return false;
				}
				return world.Id == battleId || world.BattleAreaList.GetBattleArea(battleId) != null;
			});
		}

        public void UpdateBattleArea(BattleAreaModel battleArea)
        {
            if (mWorldList == null || battleArea == null) {
				return;
            }

			// Every world's area list is offered the area; the loop does not stop after the first
			// world.
			foreach (BattleWorldModel model in mWorldList){
                model.BattleAreaList.UpdateBattleArea(battleArea);
            }
        }

        private void Parse(JSONNode node)
        {
			// Built before the null check below, so QuestBonusList exists even for a null node.
			QuestBonusList = new ImmutableBonusListModel(APIClock.Instance.Now, node == null ? null : node["quest"]["bonus"]);
			
			if(ValidateJSONValue(node, "quest")){
				// When "quest" is absent, QuestNotificationEnabled stays false.
				QuestNotificationEnabled = ParseJSONValue(node["quest"], "notification", false);
			}
			
			if (node == null) {
				// With no node, the world list stays empty.
				return;
			}
			
            // Each array entry becomes one world, added in order; GetActiveWorldFromId depends on
            // that order.
            foreach (JSONNode world in node["event"].AsArray)
            {
                BattleWorldModel model = new BattleWorldModel(world);
                mWorldList.Add(model);
            }
		}		
		
    }

}
