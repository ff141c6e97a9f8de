/*
 * Tracks a promotional series: the total battles, the wins needed, one result slot per battle, and
 * win and loss counts. From these it derives whether the series is cleared or over. The node
 * constructor maps each progress entry to an enum value and counts wins and losses from that list.
 * Clone gives a copy with its own Progress list, which ClassMatchVO.SetResult mutates through
 * UpdateProgress.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
	public class PromotionalBattleVO {
		public int? BattleTotalCount { get; private set; }
		public int? NeedWinCount { get; private set; }
		public List<PromotionalBattleResult> Progress { get; private set; }
		public int WinCount { get; private set; }
		public int LoseCount { get; private set; }
		[JsonIgnore]
		public int BattleCount { get { return WinCount + LoseCount; } }
		[JsonIgnore]
		public int? RemainBattleCount { get { return BattleTotalCount - BattleCount; } }
		[JsonIgnore]
		public bool IsPromotionalMatchClear { get { return NeedWinCount - WinCount <= 0; } }

		[JsonIgnore]
		public bool IsPromotionBattleEnd { get {
			if (!IsPromotionalMatchClear) {
				if (RemainBattleCount != 0) {
					int? remainResultCount = RemainBattleCount + WinCount;
					return remainResultCount < NeedWinCount;
				}
			}
			return true;
		} }

		[JsonConstructor]
		public PromotionalBattleVO(int? battleTotalCount, int? needWinCount, List<PromotionalBattleResult> progress, int winCount, int loseCount) {
			BattleTotalCount = battleTotalCount;
			NeedWinCount = needWinCount;
			Progress = progress;
			WinCount = winCount;
			LoseCount = loseCount;
		}

		public PromotionalBattleVO() {
			Progress = new List<PromotionalBattleResult>();
		}

		public PromotionalBattleVO(JSONNode node) {
			if (AppModel.ValidateJSONValue(node, "battle_cnt")) {
				BattleTotalCount = AppModel.ParseJSONValue<int>(node, "battle_cnt");
			}
			if (AppModel.ValidateJSONValue(node, "need_win_cnt")) {
				NeedWinCount = AppModel.ParseJSONValue<int>(node, "need_win_cnt");
			}
			if (AppModel.ValidateJSONValue(node, "progress")) {
				// Empty or unrecognised entries become NONE, so the list keeps one slot per array
				// element, with unplayed slots marked NONE.
				Progress = ((JSONNode)node["progress"].AsArray).Childs.Select(x => {
					if (!string.IsNullOrEmpty(x) && Enum.IsDefined(typeof(PromotionalBattleResult), x.Value.ToUpperInvariant())) {
						return (PromotionalBattleResult)Enum.Parse(typeof(PromotionalBattleResult), x.Value.ToUpperInvariant());
					} else {
						return PromotionalBattleResult.NONE;
					}
				}).ToList();
				// Counts come from the parsed slots, not from fields in the node.
				WinCount = Progress.Where(x => x == PromotionalBattleResult.WIN).Count();
				LoseCount = Progress.Where(x => x == PromotionalBattleResult.LOSE).Count();
			} else {
				Progress = new List<PromotionalBattleResult>();
			}
		}

		public PromotionalBattleVO Clone() {
			// MemberwiseClone copies the counts; Progress is replaced with a new list so updates
			// on the copy leave this instance's list untouched.
			var instance = (PromotionalBattleVO)MemberwiseClone();
			instance.Progress = new List<PromotionalBattleResult>(Progress);
			return instance;
		}

		public void UpdateProgress(PromotionalBattleResult result, int index) {
			// The index must be in range, and counts rise without checking the slot's previous
			// value, so callers pass an unplayed slot, as SetResult does with the first NONE.
			Progress[index] = result;
			if (result == PromotionalBattleResult.WIN) {
				WinCount++;
			}
			if (result == PromotionalBattleResult.LOSE) {
				LoseCount++;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[PromotionalBattleVO: BattleTotalCount={0}, NeedWinCount={1}, Progress={2}, WinCount={3}, LoseCount={4}, BattleCount={5}, RemainBattleCount={6}, IsPromotionalMatchClear={7}, IsPromotionBattleEnd={8}]", BattleTotalCount, NeedWinCount, Progress == null ? string.Empty : Progress.Aggregate(string.Empty, (a, b) => a + ", " + b), WinCount, LoseCount, BattleCount, RemainBattleCount, IsPromotionalMatchClear, IsPromotionBattleEnd);
		}
	}
}
