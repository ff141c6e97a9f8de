/*
 * Carries one battle's class-match outcome: the class registration before and after the battle, a
 * result registration merged from the two, the rewards, and a point breakdown keyed by
 * PointDetailEnum. An instance comes from Json.NET's constructor, from the empty constructor, or
 * from a SimpleJSON node. The node path fills before, after and rewards, seeds the breakdown with
 * zeros, and then lets Parse overwrite the entries it finds. SetResult must run before the
 * achievement flags mean anything, because until then ClassMatchRegistResult is a freshly
 * constructed ClassMatchRegistVO. The bonus getters index PointDetail directly, so they need all
 * four keys present.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Models;

using ImmutableRewardModel = EvdeMex.App.ReversiD.Models.ImmutableRewardModel;

namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
	public class ClassMatchVO {
		public ClassMatchRegistVO ClassMatchRegistBefore { get; private set; }
		public ClassMatchRegistVO ClassMatchRegistAfter { get; private set; }
		/// <summary>
		/// Built by SetResult from the cloned before state (class identity, thresholds, promotional
		/// progress with this battle recorded) and the after state (points, streak, counters,
		/// rank).
		/// </summary>
		public ClassMatchRegistVO ClassMatchRegistResult { get; private set; }
		public List<ImmutableRewardModel> ClassMatchRewards { get; private set; }
		/// <summary>
		/// Raw JSON text of the "before" node. It stays null when the node lacks that key or the
		/// empty constructor was used.
		/// </summary>
		public string ClassMatch_Before { get; private set; }
		public string ClassMatch_After { get; private set; }
		/// <summary>
		/// Only SetResult changes these two flags, and only when the result is a promotional
		/// battle; otherwise they keep their constructor values.
		/// </summary>
		public bool IsPromotionalMatchClear { get; private set; }
		public bool IsPromotionalMatchEnd { get; private set; }

		[JsonIgnore]
		public bool IsIncreasedAchivement { get { return IsIncreasedGod || IsIncreasedDragon || IsIncreasedDemon || IsIncreasedVariety; } }
		[JsonIgnore]
		public bool IsIncreasedGod { get { return ClassMatchRegistResult.Combo > ClassMatchRegistBefore.Combo; } }
		[JsonIgnore]
		public bool IsIncreasedDragon { get { return ClassMatchRegistResult.BeatDown > ClassMatchRegistBefore.BeatDown; } }
		[JsonIgnore]
		public bool IsIncreasedDemon { get { return ClassMatchRegistResult.Control > ClassMatchRegistBefore.Control; } }
		[JsonIgnore]
		public bool IsIncreasedVariety { get { return ClassMatchRegistResult.Variety > ClassMatchRegistBefore.Variety; } }
		[JsonIgnore]
		public bool IsGodMaster { get { return ClassMatchRegistResult.Combo == ClassMatchRegistResult.MaxCombo; } }
		[JsonIgnore]
		public bool IsDragonMaster { get { return ClassMatchRegistResult.BeatDown == ClassMatchRegistResult.MaxBeatDown; } }
		[JsonIgnore]
		public bool IsDemonMaster { get { return ClassMatchRegistResult.Control == ClassMatchRegistResult.MaxControl; } }
		[JsonIgnore]
		public bool IsVarietyMaster { get { return ClassMatchRegistResult.Variety == ClassMatchRegistResult.MaxVariety; } }
		[JsonIgnore]
		public bool IsAchivedGodMaster { get { return IsIncreasedGod && IsGodMaster; } }
		[JsonIgnore]
		public bool IsAchivedDragonMaster { get { return IsIncreasedDragon && IsDragonMaster; } }
		[JsonIgnore]
		public bool IsAchivedDemonMaster { get { return IsIncreasedDemon && IsDemonMaster; } }
		[JsonIgnore]
		public bool IsAchivedVarietyMaster { get { return IsIncreasedVariety && IsVarietyMaster; } }
		[JsonIgnore]
		public bool IsAchivedMaster { get { return IsAchivedGodMaster || IsAchivedDragonMaster || IsAchivedDemonMaster || IsAchivedVarietyMaster; } }
		public Dictionary<PointDetailEnum, int> PointDetail { get; private set; }
		[JsonIgnore]
		public int BattleWinBonus { get { return PointDetail[PointDetailEnum.WIN]; } }
		[JsonIgnore]
		public int BattleLoseBonus { get { return PointDetail[PointDetailEnum.LOSE]; } }
		[JsonIgnore]
		public int ContinuousWinCountBonus { get { return PointDetail[PointDetailEnum.CONTINUOUS_WIN_CNT]; } }
		[JsonIgnore]
		public int FirstLoseOffset { get { return PointDetail[PointDetailEnum.FIRST_LOSE_OFFSET]; } }
		/// <summary>
		/// Sums all four entries regardless of the battle's outcome, e.g. WIN 20, LOSE 0,
		/// CONTINUOUS_WIN_CNT 5, FIRST_LOSE_OFFSET 0 gives 25.
		/// </summary>
		[JsonIgnore]
		public int TotalBonus { get { return BattleWinBonus + BattleLoseBonus + ContinuousWinCountBonus + FirstLoseOffset; } }

		[JsonIgnore]
		public bool HasClassUpReward { get { return ClassMatchRewards.Exists((x) => x.ClassMatchRewardType == ClassMatchRewardType.CLASSUP); } }
		[JsonIgnore]
		public bool HasMasterReward { get { return ClassMatchRewards.Exists((x) => x.ClassMatchRewardType == ClassMatchRewardType.MASTER); } }
		[JsonIgnore]
		public bool HasStockReward { get { return ClassMatchRewards.Exists((x) => x.ClassMatchRewardType == ClassMatchRewardType.STOCK); } }
		[JsonIgnore]
		public List<ImmutableRewardModel> ClassUpRewards { get { return ClassMatchRewards.FindAll((x) => x.ClassMatchRewardType == ClassMatchRewardType.CLASSUP); } }
		[JsonIgnore]
		public List<ImmutableRewardModel> MasterRewards { get { return ClassMatchRewards.FindAll((x) => x.ClassMatchRewardType == ClassMatchRewardType.MASTER); } }
		[JsonIgnore]
		public List<ImmutableRewardModel> StockRewards { get { return ClassMatchRewards.FindAll((x) => x.ClassMatchRewardType == ClassMatchRewardType.STOCK); } }

		/// <summary>
		/// Stores the arguments as given with no defaults, so a null reward list or point
		/// dictionary makes the reward and bonus getters throw on use.
		/// </summary>
		[JsonConstructor]
		public ClassMatchVO (ClassMatchRegistVO classMatchRegistBefore, ClassMatchRegistVO classMatchRegistAfter, ClassMatchRegistVO classMatchRegistResult, List<ImmutableRewardModel> classMatchRewards, string classMatch_Before, string classMatch_After, bool isPromotionalMatchClear, bool isPromotionalMatchEnd, Dictionary<PointDetailEnum, int> pointDetail) {
			ClassMatchRegistBefore = classMatchRegistBefore;
			ClassMatchRegistAfter = classMatchRegistAfter;
			ClassMatchRegistResult = classMatchRegistResult;
			ClassMatchRewards = classMatchRewards;
			ClassMatch_Before = classMatch_Before;
			ClassMatch_After = classMatch_After;
			IsPromotionalMatchClear = isPromotionalMatchClear;
			IsPromotionalMatchEnd = isPromotionalMatchEnd;
			PointDetail = pointDetail;
		}

		/// <summary>
		/// String fields stay null and both promotional flags stay false; the breakdown starts at
		/// zero for every key.
		/// </summary>
		public ClassMatchVO () {
			ClassMatchRegistBefore = new ClassMatchRegistVO();
			ClassMatchRegistAfter = new ClassMatchRegistVO();
			ClassMatchRegistResult = new ClassMatchRegistVO();
			ClassMatchRewards = new List<ImmutableRewardModel>();
			PointDetail = new Dictionary<PointDetailEnum, int>()
			{
				{ PointDetailEnum.WIN, 0 },
				{ PointDetailEnum.LOSE, 0 },
				{ PointDetailEnum.CONTINUOUS_WIN_CNT, 0 },
				{ PointDetailEnum.FIRST_LOSE_OFFSET, 0 }
			};
		}

		public ClassMatchVO (JSONNode node) {
			if (AppModel.ValidateJSONValue(node, "before")) {
				var nodeObj = node["before"];
				// Keeps the raw JSON text of the node next to the parsed registration.
				ClassMatch_Before = nodeObj.ToString();
				ClassMatchRegistBefore = new ClassMatchRegistVO(nodeObj);
			}
			else {
				ClassMatchRegistBefore = new ClassMatchRegistVO();
			}
			if (AppModel.ValidateJSONValue(node, "after")) {
				var nodeObj = node["after"];
				ClassMatch_After = nodeObj.ToString();
				ClassMatchRegistAfter = new ClassMatchRegistVO(nodeObj);
			}
			else {
				ClassMatchRegistAfter = new ClassMatchRegistVO();
			}
			// Left empty here; SetResult fills it.
			ClassMatchRegistResult = new ClassMatchRegistVO();

			ClassMatchRewards = new List<ImmutableRewardModel>();
			if (AppModel.ValidateJSONValue(node, "reward")) {
				// Each element of the "reward" array becomes one ImmutableRewardModel, in array
				// order.
				foreach (var row in node["reward"].AsArray) {
					ClassMatchRewards.Add(new ImmutableRewardModel(row as JSONNode));
				}
			}

			// Seeded so that Parse only has to overwrite the keys present in the node while the
			// bonus getters still find every key.
			PointDetail = new Dictionary<PointDetailEnum, int>()
			{
				{ PointDetailEnum.WIN, 0 },
				{ PointDetailEnum.LOSE, 0 },
				{ PointDetailEnum.CONTINUOUS_WIN_CNT, 0 },
				{ PointDetailEnum.FIRST_LOSE_OFFSET, 0 }
			};

			// Runs last because it writes into the dictionary seeded just above.
			Parse(node);
		}

		/// <summary>
		/// Returns the WIN bonus for BattleResult.WIN and the LOSE bonus for every other value.
		/// </summary>
		public int ClassMatchBattleBonus(BattleResult result) {
			return (result == BattleResult.WIN ? BattleWinBonus : BattleLoseBonus);
		}

		public void SetResult(BattleResult result) {
			var classMatchRegistBefore = ClassMatchRegistBefore.Clone();
			if (classMatchRegistBefore.PromotionalBattle != null) {
				// The copied list is used only to find the first unplayed slot; the write goes
				// through UpdateProgress on the clone's PromotionalBattle. For example, progress
				// [WIN, NONE, NONE] and a win set index 1 to WIN and raise WinCount by one. With
				// no NONE slot, nothing is recorded.
				var progress = new List<PromotionalBattleResult>(classMatchRegistBefore.PromotionalBattle.Clone().Progress);
				int index = progress.FindIndex((x) => x == PromotionalBattleResult.NONE);
				if (index != -1) {
					PromotionalBattleResult singleResult = (result == BattleResult.WIN ? PromotionalBattleResult.WIN : PromotionalBattleResult.LOSE);
					classMatchRegistBefore.PromotionalBattle.UpdateProgress(singleResult, index);
				}
			}

			var classMatchRegistAfter = ClassMatchRegistAfter.Clone();
			// Class identity, point thresholds and the just-updated promotional battle come from
			// before; point total, streak, achievement counters and rank come from after.
			ClassMatchRegistResult = new ClassMatchRegistVO(
				classMatchRegistBefore.ClassID,
				classMatchRegistBefore.ClassName,
				classMatchRegistAfter.ClassPoint,
				classMatchRegistBefore.ClassFromPoint,
				classMatchRegistBefore.NextClassFromPoint,
				classMatchRegistBefore.PromotionalBattle,
				classMatchRegistAfter.ContinuousWinCount,
				classMatchRegistAfter.BeatDown,
				classMatchRegistAfter.MaxBeatDown,
				classMatchRegistAfter.Combo,
				classMatchRegistAfter.MaxCombo,
				classMatchRegistAfter.Control,
				classMatchRegistAfter.MaxControl,
				classMatchRegistAfter.Variety,
				classMatchRegistAfter.MaxVariety,
				classMatchRegistAfter.ClassRank,
				classMatchRegistAfter.ClassRankID
			);

			// Both flags are read from the promotional battle that now includes this battle's
			// outcome.
			if (ClassMatchRegistResult.IsPromotionalBattle) {
				IsPromotionalMatchClear = ClassMatchRegistResult.PromotionalBattle.IsPromotionalMatchClear;
			}
			if (ClassMatchRegistResult.IsPromotionalBattle) {
				IsPromotionalMatchEnd = ClassMatchRegistResult.PromotionalBattle.IsPromotionBattleEnd;
			}
		}

		public override string ToString ()
		{
			// Evaluates every derived property, so it throws on the same missing keys or null
			// collections as the getters.
			return string.Format ("[ClassMatchVO: ClassMatchRegistBefore={0}, ClassMatchRegistAfter={1}, ClassMatchRegistResult={2}, ClassMatchRewards={3}, ClassMatch_Before={4}, ClassMatch_After={5}, IsPromotionalMatchClear={6}, IsPromotionalMatchEnd={7}, IsIncreasedAchivement={8}, IsIncreasedGod={9}, IsIncreasedDragon={10}, IsIncreasedDemon={11}, IsIncreasedVariety={12}, IsGodMaster={13}, IsDragonMaster={14}, IsDemonMaster={15}, IsVarietyMaster={16}, IsAchivedGodMaster={17}, IsAchivedDragonMaster={18}, IsAchivedDemonMaster={19}, IsAchivedVarietyMaster={20}, IsAchivedMaster={21}, PointDetail={22}, BattleWinBonus={23}, BattleLoseBonus={24}, ContinuousWinCountBonus={25}, FirstLoseOffset={26}, TotalBonus={27}, HasClassUpReward={28}, HasMasterReward={29}, HasStockReward={30}, ClassUpRewards={31}, MasterRewards={32}, StockRewards={33}]", ClassMatchRegistBefore, ClassMatchRegistAfter, ClassMatchRegistResult, ClassMatchRewards, ClassMatch_Before, ClassMatch_After, IsPromotionalMatchClear, IsPromotionalMatchEnd, IsIncreasedAchivement, IsIncreasedGod, IsIncreasedDragon, IsIncreasedDemon, IsIncreasedVariety, IsGodMaster, IsDragonMaster, IsDemonMaster, IsVarietyMaster, IsAchivedGodMaster, IsAchivedDragonMaster, IsAchivedDemonMaster, IsAchivedVarietyMaster, IsAchivedMaster, PointDetail, BattleWinBonus, BattleLoseBonus, ContinuousWinCountBonus, FirstLoseOffset, TotalBonus, HasClassUpReward, HasMasterReward, HasStockReward, ClassUpRewards, MasterRewards, StockRewards);
		}

		/// <summary>
		/// Each "point_detail" child with a "type" naming a PointDetailEnum member after
		/// upper-casing and a "point" value overwrites that entry. For example,
		/// {"type":"win","point":30} sets WIN to 30. Children with unknown types or no point are
		/// skipped.
		/// </summary>
		private void Parse (JSONNode node) {
			if (AppModel.ValidateJSONValue(node, "point_detail")) {
				foreach (JSONNode row in node["point_detail"].Childs) {
					if (AppModel.ValidateJSONValue(row, "type")) {
						string type = row["type"].Value.ToUpperInvariant();
						// Checking Enum.IsDefined first keeps Enum.Parse from throwing on unknown
						// names; both compare case-sensitively, hence the upper-casing.
						if (AppModel.ValidateJSONValue(row, "point") && Enum.IsDefined(typeof(PointDetailEnum), type)) {
							PointDetail[(PointDetailEnum)Enum.Parse(typeof(PointDetailEnum), type)] = row["point"].AsInt;
						}
					}
				}
			}
		}
	}
}
