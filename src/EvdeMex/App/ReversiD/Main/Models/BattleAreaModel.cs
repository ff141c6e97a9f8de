/*
 * Holds one battle area parsed from server JSON and decides which concrete area type to build.
 * Create picks a subclass from the id keys present. The constructor calls the virtual Parse, so
 * subclass overrides run before their own constructor bodies. Parse fills in the stages, bonus
 * list, rules and reward data. UpdateSchedule and UpdateBonusListInSession later refresh
 * time-dependent state against the schedule list and the API clock.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public abstract class BattleAreaModel : AppModel, IBattleArea, ITribeFilterable
	{
		public static BattleAreaModel Create(JSONNode node)
		{
			// Keys are tried in the order area_id, cup_id, bwmatch_id, colosseum_id, and the first
			// one found wins; with none, the result is null. Under area_id, an event_type of tower
			// gives TowerAreaModel, a null event_type gives QuestAreaModel, and any other value
			// gives CpuEventAreaModel, so {"area_id":"1","event_type":"x"} yields
			// CpuEventAreaModel.
			string id = null;
			id = ParseJSONValue<string>(node, "area_id"   , null); if (id != null) {
				switch(ParseJSONValue<string>(node, "event_type" , null)) {
				case "tower": return new TowerAreaModel(node);
				case null   : return new QuestAreaModel(node);
				default     : return new CpuEventAreaModel(node);
				}
			}
			id = ParseJSONValue<string>(node, "cup_id"    , null); if (id != null) { return new CupAreaModel(node); }
			id = ParseJSONValue<string>(node, "bwmatch_id", null); if (id != null) { return new BWMatchAreaModel(node); }
			id = ParseJSONValue<string>(node, "colosseum_id", null); if (id != null) { return new ColosseumAreaModel(node); }
			return null;
		}

		public virtual bool HasMultipleAreas { get { return false; } }
		public BattleFlag Flag { get; protected set; }
		public bool IsCleared{ get { return Flag == BattleFlag.CLEARED; } }
		public string Id { get; protected set; }
		public int No { get; private set; }

		public virtual BattleType BattleType { get { return global::BattleType.UNKNOWN; } }
		public BattleEventType EventType { get; protected set; }
		public bool IsDairyColosseum { get { return EventType == BattleEventType.CD; } }
		public string Name { get; protected set; }
		public Tribe AreaBossTribe { get; private set; }
		public Env Env { get; private set; }
		public int MaxStageCount { get; private set; }
		public int StageCount { get { return mStages.Count; } }
		public bool IsExistStage { get { return StageCount > 0; } }

		public double FromTime { get; protected set; }
		public double ToTime { get; private set; }
		public bool IsQuest { get { return BattleType == global::BattleType.QUEST; } }
		public bool IsEvent { get { return !IsQuest && BattleType != global::BattleType.UNKNOWN; } }
		public bool IsCupColosseum { get; protected set; }
		public string ColosseumShortId { get; protected set; }
		public string TargetCupId { get; protected set; }
		public List<ImmutableRewardModel> Rewards { get; protected set; }
		public int DefaultStamina { get; protected set; }
		public int WinCount { get; protected set; }
		public int PlayCount { get; protected set; }
		public string DescriptionURL { get; protected set; }
		public string MapTypeId { get; protected set; }
		public JSONNode Extra { get; protected set; }
		
		public ImmutableBonusListModel BonusList { get; protected set; }

		/// 連勝数
		public long ContinuousWinCount { get; protected set; }

		/// ランクバトルのランク閾値
		public List<ImmutableRankingThresholdModel> RankingThresholds { get; protected set; }

		/// ランクバトルの非プレイヤーのランキング記録
		public int RankingRecord { get; protected set; }
		/// ランクイベント。自分のランキング順位
		public long Ranking { get; protected set; }
		/// ランクイベント。自分のポイント
		public long Point { get; protected set; }
		
		/// 現在のスケジュール。
		public ImmutableBattleScheduleModel CurrentSchedule { get; protected set; }
		/// 現在のスケジュールのタームを保持。
		public BattleScheduleTerm CurrentScheduleTerm { get { return (CurrentSchedule == null) ? BattleScheduleTerm.UNKNOWN : CurrentSchedule.Term; } }
		/// 直下のスケジュールリスト。
		public ImmutableBattleScheduleListModel ScheduleList { get; protected set; }

		public string EventPageBgm { get; protected set; }
		public string BattleBgm { get; protected set; }
		public string WinBgm { get; protected set; }
		public string LoseBgm { get; protected set; }
		public string StageSelectClick { get; protected set; }
		public JSONArray MapList { get; private set; }
		public string Regulation { get; protected set; }
		public ImmutableEntryRuleModel EntryRule { get; private set; }
		public IDeckRule DeckRule { get { return DeckRuleModel; } }
		public ImmutableRecommendEntryRuleModel RecommendEntryRule { get; private set; }
		public DeckRuleModel DeckRuleModel { get; protected set; }
		public string BannerId { get; protected set; }
		public int Num { get; protected set; }
		public bool IsBonusArea { get; protected set; }
		public bool NotificationEnabled { get; protected set; }
		public TribeFilter[] MainRewardTribes { get; private set; }
		public string HowToUnlock { get; private set; }
		public List<SilverBullet> SilverBulletList { get; private set; }

		public string TargetWorldId { get; set; }
		
		public BattleStageModel GetStageAt(int index)
		{
			// Out-of-range indexes return null instead of throwing: with three stages, both -1 and
			// 3 return null.
			return (index < 0 || mStages.Count <= index) ? null : mStages[index];
		}
		
		protected List<BattleStageModel> mStages;
		
		protected BattleAreaModel(JSONNode node)
		{
			Parse(node);
		}

		public void SetBonusList(ImmutableBonusListModel bonusList)
		{
			BonusList = bonusList;
		}
		
		public virtual void UpdateAll()
		{
			UpdateBonusListInSession();
			UpdateSchedule();
		}

		public void UpdateBonusListInSession()
		{
			// Replaces the bonus list with one built for the current API clock time. This needs a
			// non-null BonusList, which Parse always sets.
			BonusList = BonusList.CreateNewList(APIClock.Instance.Now);
		}

		public void UpdateSchedule()
		{
			// Without a schedule list, the times parsed from JSON stay unchanged.
			if (ScheduleList == null) { return; }
			CurrentSchedule = ScheduleList.GetNow();
			if (CurrentSchedule != null ) {
				// During TRUCE or BATTLE, the window spans from the first battle term's start to
				// the last battle term's end, so a truce between battles does not shrink it. Other
				// terms use the current entry's own times.
				if (CurrentSchedule.Term == BattleScheduleTerm.TRUCE || CurrentSchedule.Term == BattleScheduleTerm.BATTLE) {
					var fromBattleSchedule = ScheduleList.GetFirstBattleTerm();
					var toBattleSchedule = ScheduleList.GetLastBattleTerm();
					FromTime = fromBattleSchedule.FromTime;
					ToTime = toBattleSchedule.ToTime;
				} else {
					FromTime = CurrentSchedule.FromTime;
					ToTime = CurrentSchedule.ToTime;
				}
			} else if (ScheduleList.Count > 0) {
				ToTime = 0;
				FromTime = 0;
			}
		}

		protected virtual void Parse(JSONNode node)
		{
			Id = ParseJSONValue<string>(node, "area_id", string.Empty);
			Name = ParseJSONValue<string>(node, "area_name", string.Empty);
			// The boss tribe is set only when the key validates; otherwise it keeps its default.
			if (ValidateJSONValue(node, "area_boss_element")) {
				AreaBossTribe = (Tribe)node["area_boss_element"].AsInt;
			}
			Flag = ParseEnum<BattleFlag>(node, "flag", BattleFlag.UNKNOWN);
			No = ParseJSONValue<int>(node, "area_no", 0);
			// Odd area numbers give DAY and even ones give NIGHT: for example, 3 is DAY and the
			// default 0 is NIGHT. A negative odd number leaves a remainder of -1 in C#, so it is
			// NIGHT too.
			Env = (No % 2 == 1) ? Env.DAY : Env.NIGHT;
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
			MaxStageCount = ParseJSONValue<int>(node, "stage_count", 0);
			// Stages are built after Env and MaxStageCount are read, because each BattleStageModel
			// takes both values along with IsQuest, which comes from the BattleType override.
			ParseStages(node);
			BonusList = new ImmutableBonusListModel(APIClock.Instance.Now, (node == null) ? null : node["bonus"]);
			MapList = node["map_list"].AsArray;
			Regulation = ParseJSONValue<string>(node, "regulation", string.Empty);
			EntryRule = new ImmutableEntryRuleModel(node);
			RecommendEntryRule = new ImmutableRecommendEntryRuleModel(node);
			DeckRuleModel = new DeckRuleModel(node);
			// Each child of main_reward is turned into a tribe filter, in order.
			MainRewardTribes = node["main_reward"].Childs.Select(tribe => CommonDefinition.GetTribeFilter(tribe)).ToArray();
			NotificationEnabled = ParseJSONValue<bool>(node, "notification", false);
			HowToUnlock = ParseJSONValue<string>(node, "how_to_unlock", string.Empty);
			SilverBulletList = SilverBulletRegistry.CreateList(node["skill"].AsArray);
		}

		private void ParseStages(JSONNode node)
		{
			mStages = new List<BattleStageModel>();
			// A null node leaves an empty stage list, so StageCount is 0 and GetStageAt returns
			// null.
			if (node == null) { return; }
			var stageArray = node["stage"].AsArray;
			foreach (JSONNode stageNode in stageArray) {
				var stageInfo = new BattleStageModel(IsQuest, Env, MaxStageCount, stageNode);
				mStages.Add(stageInfo);
			}
		}
	}
}
