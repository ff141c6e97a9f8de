/*
 * Holds the battle tower finish reply: a season string and an optional reward model parsed from
 * the nested "reward" node. HasReward is derived from whether that reward exists.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable battle tower result model.
	/// 战斗锦标赛BattleTowerFinish参数
    /// </summary>
	public class ImmutableBattleTowerResultModel : AppModel {
			
		/// <summary>
		/// Builds an empty result: TowerSeason stays null and HasReward is false.
		/// </summary>
		public ImmutableBattleTowerResultModel()
		{
			Reward = null;
		}
		
		public ImmutableBattleTowerResultModel(JSONNode node)
		{
			Parse(node);
		}
		
		public string TowerSeason { get; private set; }
		
		public ImmutableRewardModel Reward { get; private set; }
		
		public bool HasReward { get { return Reward != null; } }

		public override string ToString ()
		{
			return string.Format("[ImmutableBattleTowerResultModel: TowerSeason={0}, Reward={1}, HasReward={2}]", TowerSeason, Reward, HasReward);
		}

        private void Parse(JSONNode node)
		{
			TowerSeason = ParseJSONValue(node, "tower_season", string.Empty);
			
			// A missing "reward" key leaves Reward null, which makes HasReward false.
			Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;
		}		
		
    }

}
