/*
 * Tower form of an event area. After the event parse it reads the season and the "num" value, then
 * derives from the stage flags which stage to focus and whether every stage is cleared.
 * IsAllTryableStagesCleared mirrors the base IsCleared, while IsAllStagesCleared checks each
 * stage's own flag.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class TowerAreaModel : EventAreaModel
	{
		public override BattleType BattleType => BattleType.TOWER;

		public string TowerSeason
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int CurrentFocusStageIndex
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsAllStagesCleared
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsAllTryableStagesCleared => base.IsCleared;

		public TowerAreaModel(JSONNode node)
			: base(node)
		{
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			TowerSeason = AppModel.ParseJSONValue(node, "tower_season", string.Empty);
			base.Num = AppModel.ParseJSONValue(node, "num", 0);
			// This reads mStages, so it runs after base.Parse.
			ParseStageStatus();
		}

		private void ParseStageStatus()
		{
			// With no stages, the focus index stays 0 and IsAllStagesCleared stays false.
			if (mStages.Count == 0)
			{
				return;
			}
			// The focus goes to the stage just before the first cleared one in list order. For
			// example, flags [NEW, NEW, CLEARED, CLEARED] give a first cleared index of 2 and a
			// focus of 1. With no cleared stage, the focus is the last index. A cleared first
			// stage gives focus 0.
			BattleStageModel firstClearedStage = mStages.FirstOrDefault((BattleStageModel stage) => stage.Flag == BattleFlag.CLEARED);
			if (firstClearedStage == null)
			{
				CurrentFocusStageIndex = mStages.Count - 1;
			}
			else
			{
				for (int i = 0; i < mStages.Count; i++)
				{
					if (mStages[i] == firstClearedStage)
					{
						CurrentFocusStageIndex = i;
						break;
					}
				}
				if (CurrentFocusStageIndex > 0)
				{
					CurrentFocusStageIndex--;
				}
			}
			IsAllStagesCleared = mStages.All((BattleStageModel stage) => stage.IsClear);
		}
	}
}
