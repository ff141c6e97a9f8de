/*
 * Holds one battle stage parsed from a stage JSON object, with its flag, stamina, wave counts,
 * entry and deck rules, cost cuts, reward and extra data. The constructor stores the quest flag,
 * the environment and the area's stage count before parsing, because Parse needs that count. Waves
 * is derived from the total battle count and the wave where the extra battle begins.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class BattleStageModel : AppModel, IBattleStage
	{
		/// <summary>
		/// This is the stage count supplied by the caller. It is used only to decide IsLastStage.
		/// </summary>
		private int mMaxStageCount;

		public bool IsQuest
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string Id
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public BattleFlag Flag
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int No
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string Name
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		/// <summary>
		/// IsClear and IsNew are read from Flag each time. Flag defaults to UNKNOWN when parsing
		/// gives no value.
		/// </summary>
		public bool IsClear => Flag == BattleFlag.CLEARED;

		public bool IsNew => Flag == BattleFlag.NEW;

		public int Stamina
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int ExtraBattleFrom
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int WavesWithExtra
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int Waves
		{
			get
			{
				// When an extra battle starts at wave N, only the N-1 waves before it count. For
				// example, battle=5 and extra_battle_from=4 give 3 waves. With
				// extra_battle_from=0, all 5 waves are returned.
				if (ExtraBattleFrom != 0)
				{
					return ExtraBattleFrom - 1;
				}
				return WavesWithExtra;
			}
		}

		public Env Env
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string Regulation
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsBoss
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int ClearFriendsCount
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public ImmutableEntryRuleModel EntryRule
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public ImmutableRecommendEntryRuleModel RecommendEntryRule
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsRetryEnable
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public IEnumerable<IDeckCostCut> DeckCostCuts
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public IDeckRule DeckRule
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string MapTypeId
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public ImmutableRewardModel Reward
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public JSONNode Extra
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsLastStage
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool NotificationEnabled
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public BattleStageModel(bool isQuest, Env env, int maxStageCount, JSONNode jsonNode)
		{
			IsQuest = isQuest;
			// This must be assigned before Parse runs, because Parse compares the stage number
			// with it.
			mMaxStageCount = maxStageCount;
			Env = env;
			Parse(jsonNode);
		}

		private void Parse(JSONNode node)
		{
			// String fields fall back to an empty string and numbers fall back to 0. MapTypeId is
			// the exception and falls back to null.
			Flag = AppModel.ParseEnum(node, "flag", BattleFlag.UNKNOWN);
			Id = AppModel.ParseJSONValue(node, "stage_id", string.Empty);
			No = AppModel.ParseJSONValue(node, "stage_no", 0);
			Name = AppModel.ParseJSONValue(node, "stage_name", string.Empty);
			Stamina = AppModel.ParseJSONValue(node, "stamina", 0);
			// "battle" is the total number of waves including any extra battle. Waves subtracts
			// the extra part.
			WavesWithExtra = AppModel.ParseJSONValue(node, "battle", 0);
			ExtraBattleFrom = AppModel.ParseJSONValue(node, "extra_battle_from", 0);
			Regulation = AppModel.ParseJSONValue(node, "regulation", string.Empty);
			EntryRule = new ImmutableEntryRuleModel(node);
			RecommendEntryRule = new ImmutableRecommendEntryRuleModel(node);
			DeckRule = new DeckRuleModel(node);
			IsRetryEnable = AppModel.ParseJSONValue(node, "retry_enable", false);
			NotificationEnabled = AppModel.ParseJSONValue(node, "notification", false);
			// A stage is last when its number equals the supplied count. For example, stage_no 10
			// with a count of 10 gives true.
			IsLastStage = No == mMaxStageCount;
			List<IDeckCostCut> list = new List<IDeckCostCut>();
			// Each "deck_cost_cut" element becomes an ImmutableDeckCostCutModel. The result is
			// exposed only as an IEnumerable.
			foreach (JSONNode item in node["deck_cost_cut"].AsArray)
			{
				list.Add(new ImmutableDeckCostCutModel(item));
			}
			DeckCostCuts = list;
			MapTypeId = AppModel.ParseJSONValue(node, "map_type_id", (string)null);
			IsBoss = AppModel.ParseJSONValue(node, "is_boss", false);
			ClearFriendsCount = AppModel.ParseJSONValue(node, "cleared_friend_count", 0);
			// Reward and Extra stay null unless their keys validate.
			if (AppModel.ValidateJSONValue(node, "reward"))
			{
				Reward = new ImmutableRewardModel(node["reward"]);
			}
			if (AppModel.ValidateJSONValue(node, "extra"))
			{
				Extra = node["extra"];
			}
		}
	}
}
