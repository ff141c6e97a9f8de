/*
 * Builds a flat battle summary for upload from per-character battle statistics. The constructor
 * reads the given BattleKPI, plus every wave in the static BattleKPI.AllBattleKPIs, and fills
 * string and numeric properties. Per-character values become comma-joined strings, while maxima
 * and averages use the stats returned by Trim(). InjectDataAsJson and InjectSpecialCellPlacedCount
 * then copy the results into a SimpleJSON object under fixed keys. Any exception thrown while the
 * constructor computes is swallowed, so properties assigned before it keep their values and the
 * rest keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using SimpleJSON;
namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public class BattleKPIDTO
	{
		/// <summary>
		/// Assigned only after both early-exit checks pass, so it stays null for a null input or
		/// one with no character stats.
		/// </summary>
		private BattleKPI _kpi;
		public BattleKPIDTO(BattleKPI kpi)
		{
			// The strings start empty so that an early return or a caught exception leaves empty
			// strings rather than null in the JSON.
			this.UniqueIDs = string.Empty;
			this.PhysicsDamage = string.Empty;
			this.SkillDamage = string.Empty;
			this.ComboDamage = string.Empty;
			this.LeaderCardID = string.Empty;
			this.FinisherID = string.Empty;
			this.SkillTimes = string.Empty;
			this.ComboTimes = string.Empty;
			if (kpi == null)
			{
				return;
			}
			// With no character stats nothing is computed: the numbers stay zero and
			// PiecePlacedCellCounts stays null.
			if (kpi.AllCharaStats.Count == 0)
			{
				return;
			}
			this._kpi = kpi;
			// A throw anywhere in this block stops the remaining assignments but keeps the ones
			// already made.
			try
			{
				// These two aggregate over every wave in the static BattleKPI.AllBattleKPIs, not
				// only over kpi.
				this.PiecePlacedCellCounts = this.CalcPlacedCount(BattleKPI.AllBattleKPIs.Values);
				this.PlayerTurnCount = this.CalcPlayerTurnCount(BattleKPI.AllBattleKPIs.Values);
				IEnumerable<CharaStats> enumerable = this._kpi.Trim();
				// Max and Average throw on an empty sequence, so the trimmed calculations run only
				// when Trim returned something.
				if (enumerable.Any<CharaStats>())
				{
					this.UniqueIDs = this.CalcUniqueIDs(enumerable);
					this.FinisherID = BattleKPIDTO.CalcFinisherID(enumerable);
					this.LastTurnCount = BattleKPIDTO.CalcLastTurnCount(enumerable);
					this.MaxComboCount = BattleKPIDTO.CalcMaxComboCount(enumerable);
					this.MaxDamage = BattleKPIDTO.CalcMaxDamage(enumerable);
					this.MaxPhysicalDamage = BattleKPIDTO.CalcMaxPysicalDamage(enumerable);
					this.AverageDamage = BattleKPIDTO.CalcAverageDamage(enumerable);
					this.ComboTriggerCount = BattleKPIDTO.CalcCombosCount(enumerable);
					this.AverageThinkTime = BattleKPIDTO.CalcAverageThinkTime(enumerable);
				}
				// Max also throws on an empty collection, so MaxSpecialDamage stays 0 when no
				// special damage was recorded.
				if (this._kpi.SpecialDamages.Count > 0)
				{
					this.MaxSpecialDamage = this.CalcMaxSkillDamage();
				}
				// These columns use the untrimmed stats, one entry per character in dictionary
				// enumeration order, so the positions in each joined string line up across
				// columns.
				Dictionary<string, CharaStats>.ValueCollection allCharaStats = this._kpi.AllCharaStats.Values;
				if (allCharaStats.Any<CharaStats>())
				{
					this.PhysicsDamage = BattleKPIDTO.CalcBaseDamage(allCharaStats);
					this.SkillDamage = BattleKPIDTO.CalcSkillDamage(allCharaStats);
					this.ComboDamage = BattleKPIDTO.CalcComboDamage(allCharaStats);
					this.SkillTimes = BattleKPIDTO.CalcSkillTimes(allCharaStats);
					this.ComboTimes = BattleKPIDTO.CalcComboTimes(allCharaStats);
				}
				this.LeaderCardID = this._kpi.LeaderCardId;
				this.TurnOverCount = this._kpi.FlipCounter.CalcFlipCount();
				this.GotCornerCount = this._kpi.AquiredCornerCount;
				this.StampCount = this._kpi.StampCount;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Comma-joined keys of the first entries of AllCharaStats; CalcUniqueIDs decides how many.
		/// </summary>
		public string UniqueIDs { get; private set; }
		public string PhysicsDamage { get; private set; }
		public string SkillDamage { get; private set; }
		public string ComboDamage { get; private set; }
		public string LeaderCardID { get; private set; }
		public string FinisherID { get; private set; }
		public string SkillTimes { get; private set; }
		public string ComboTimes { get; private set; }
		public int MaxDamage { get; private set; }
		public int MaxPhysicalDamage { get; private set; }
		public int MaxSpecialDamage { get; private set; }
		public float AverageDamage { get; private set; }
		public int AverageThinkTime { get; private set; }
		public int MaxComboCount { get; private set; }
		public int LastTurnCount { get; private set; }
		public int TurnOverCount { get; private set; }
		public int GotCornerCount { get; private set; }
		public int StampCount { get; private set; }
		public int ComboTriggerCount { get; private set; }
		public int PlayerTurnCount { get; private set; }
		/// <summary>
		/// Maps each special-cell category to the number of times a piece landed on it across all
		/// waves. Categories that never occurred have no key, and the whole value is null if the
		/// constructor returned or threw before assigning it.
		/// </summary>
		public Dictionary<PiecePlacedCellType, int> PiecePlacedCellCounts { get; private set; }
		public override string ToString()
		{
			string text = this._kpi.ToString();
			// The argument order matches the labels, so SkillTimes ({4}) sits between SkillDamage
			// and ComboDamage.
			string text2 = string.Format("{0}\n---------------------\n[DTO]\n    UniqueIDs:     {1}\n    PhysicsDamage: {2}\n    SkillDamage:   {3}\n    SkillTimes:    {4}\n    ComboDamage:   {5}\n    ComboTimes:    {6}\n    FinisherID:    {7}\n    LastTurnCount: {8}\n    MaxComboCount: {9}\n    MaxDamage:     {10}\n    AverageDamage: {11}\n    ComboTriggerCount: {12}\n    AverageThinkTime: {13}\n    MaxPhysicalDamage: {14}\n    MaxSpecialDamage: {15}\n    PlayerTurnCount; {16}\n\n  ・特殊マスを踏んだ回数:\n {17}\n", new object[]
			{
				text,
				this.UniqueIDs,
				this.PhysicsDamage,
				this.SkillDamage,
				this.SkillTimes,
				this.ComboDamage,
				this.ComboTimes,
				this.FinisherID,
				this.LastTurnCount,
				this.MaxComboCount,
				this.MaxDamage,
				this.AverageDamage,
				this.ComboTriggerCount,
				this.AverageThinkTime,
				this.MaxPhysicalDamage,
				this.MaxSpecialDamage,
				this.PlayerTurnCount,
				this.PiecePlacedCellCountsToString()
			});
			return text2;
		}
		/// <summary>
		/// Produces one "category: count" line per dictionary entry, in enumeration order.
		/// </summary>
		private string PiecePlacedCellCountsToString()
		{
			string str = string.Empty;
			foreach (KeyValuePair<PiecePlacedCellType, int> keyValuePair in this.PiecePlacedCellCounts)
			{
				string text = str;
				str = string.Concat(new object[]
				{
					text,
					keyValuePair.Key.ToString(),
					": ",
					keyValuePair.Value,
					System.Environment.NewLine
				});
			}
			return str;
		}
		public string DebugDump()
		{
			// Joins each character's own dump with dashed separator lines. Aggregate has no seed,
			// so it throws when AllCharaStats is empty.
			return string.Format("[KPI]\n{0}", this._kpi.AllCharaStats.Values.Select((CharaStats stats) => stats.DebugDump()).Aggregate((string a, string b) => string.Format("{0}\n-----------\n{1}", a, b)));
		}
		/// <summary>
		/// Rounds each character's physical damage up and joins the results. For example, 12.2 and
		/// 30.0 become "13,30". The seedless Aggregate throws on an empty input, which the
		/// constructor avoids with its Any check.
		/// </summary>
		public static string CalcBaseDamage(IEnumerable<CharaStats> all)
		{
			return (from stats in all
			select STMath.CeilToInt(stats.PhysicDamage).ToString()).Aggregate((string a, string b) => string.Format("{0},{1}", a, b));
		}
		public static string CalcSkillDamage(IEnumerable<CharaStats> all)
		{
			return (from stats in all
			select STMath.CeilToInt(stats.SkillDamage).ToString()).Aggregate((string a, string b) => string.Format("{0},{1}", a, b));
		}
		public static string CalcComboDamage(IEnumerable<CharaStats> all)
		{
			return (from stats in all
			select STMath.CeilToInt(stats.ComboDamage).ToString()).Aggregate((string a, string b) => string.Format("{0},{1}", a, b));
		}
		public static string CalcSkillTimes(IEnumerable<CharaStats> all)
		{
			return (from stats in all
			select stats.SkillTimes.ToString()).Aggregate((string a, string b) => string.Format("{0},{1}", a, b));
		}
		public static string CalcComboTimes(IEnumerable<CharaStats> all)
		{
			return (from stats in all
			select stats.ComboTimes.ToString()).Aggregate((string a, string b) => string.Format("{0},{1}", a, b));
		}
		/// <summary>
		/// The finisher is the last entry of the trimmed stats; an empty sequence gives an empty
		/// string.
		/// </summary>
		public static string CalcFinisherID(IEnumerable<CharaStats> trimmed)
		{
			CharaStats charaStats = trimmed.LastOrDefault<CharaStats>();
			return (charaStats != null) ? charaStats.Chara.Id : string.Empty;
		}
		public static int CalcLastTurnCount(IEnumerable<CharaStats> trimmed)
		{
			return trimmed.Max((CharaStats s) => s.TurnCount);
		}
		public static int CalcMaxComboCount(IEnumerable<CharaStats> trimmed)
		{
			return trimmed.Max((CharaStats s) => s.ComboTriggerCount);
		}
		public static int CalcMaxDamage(IEnumerable<CharaStats> trimmed)
		{
			// The maximum is taken as a float and then truncated toward zero, so 99.9 becomes 99.
			return (int)trimmed.Max((CharaStats s) => s.TotalDamage);
		}
		public static int CalcMaxPysicalDamage(IEnumerable<CharaStats> trimmed)
		{
			return (int)trimmed.Max((CharaStats s) => s.PhysicDamage);
		}
		public static float CalcAverageDamage(IEnumerable<CharaStats> trimmed)
		{
			return trimmed.Average((CharaStats s) => s.TotalDamage);
		}
		public static int CalcCombosCount(IEnumerable<CharaStats> trimmed)
		{
			return trimmed.Sum((CharaStats x) => x.ComboTriggerCount);
		}
		public static int CalcAverageThinkTime(IEnumerable<CharaStats> trimmed)
		{
			// The mean ElapsedTime is truncated to an int; InjectDataAsJson later sends it as a
			// float.
			return (int)trimmed.Average((CharaStats s) => s.ElapsedTime);
		}
		private int CalcMaxSkillDamage()
		{
			// Only the values are compared; the int keys of SpecialDamages play no part.
			return this._kpi.SpecialDamages.Max((KeyValuePair<int, int> kvp) => kvp.Value);
		}
		public string CalcUniqueIDs(IEnumerable<CharaStats> trimmed)
		{
			// The count of IDs is 4 plus one for every two turns after the first. A last turn of 1
			// gives 4 IDs; a last turn of 6 gives turnsAfterFirst 5, floor(2.5) = 2, so 6 IDs.
			int turnsAfterFirst = BattleKPIDTO.CalcLastTurnCount(trimmed) - 1;
			int keyCount = 4;
			if (0 < turnsAfterFirst)
			{
				// Dividing by 2f and then flooring is the same as integer division here, because
				// turnsAfterFirst is positive.
				keyCount += (int)Math.Floor(turnsAfterFirst / 2f);
			}
			// Take stops early when there are fewer entries, and the keys follow the dictionary's
			// enumeration order.
			IEnumerable<KeyValuePair<string, CharaStats>> charaStats = this._kpi.AllCharaStats;
			return string.Join(",", (from c in charaStats.Take(keyCount)
			select c.Key).ToArray<string>());
		}
		private Dictionary<PiecePlacedCellType, int> CalcPlacedCount(Dictionary<string, BattleKPI>.ValueCollection kpiAllWave)
		{
			// Flattens the trimmed stats of every wave and drops entries without a placed cell.
			// Each remaining cell is mapped to a category and unknown categories are discarded.
			// The rest are grouped and counted, so each key's value is at least 1.
			return (from stats in kpiAllWave.SelectMany((BattleKPI kpi) => kpi.Trim())
			where stats.PlacedCell != null
			select stats).Select((CharaStats stats) => this.ToPiecePlacedCellType(stats.PlacedCell, stats.Chara.Tribe)).Where((PiecePlacedCellType cellType) => cellType != PiecePlacedCellType.unknown).GroupBy((PiecePlacedCellType celltype) => celltype).ToDictionary((IGrouping<PiecePlacedCellType, PiecePlacedCellType> group) => group.Key, new Func<IGrouping<PiecePlacedCellType, PiecePlacedCellType>, int>(Enumerable.Count<PiecePlacedCellType>));
		}
		private PiecePlacedCellType ToPiecePlacedCellType(ICell cell, Tribe cardTribe)
		{
			// An owner of BOTH yields a *Both category, and an owner equal to the player's region
			// yields *You. Any other owner yields unknown, which CalcPlacedCount then discards.
			bool flag = cell.SpecialCellOwner == Region.BOTH;
			bool flag2 = cell.SpecialCellOwner == this._kpi.PlayersRegion && !flag;
			switch (cell.SpecialCellType)
			{
			// A question cell is counted regardless of its owner.
			case SpecialCellType.QUESTION:
				return PiecePlacedCellType.question;
			case SpecialCellType.HEAL:
				return flag ? PiecePlacedCellType.healBoth : (flag2 ? PiecePlacedCellType.healYou : PiecePlacedCellType.unknown);
			case SpecialCellType.DMG_A:
				return flag ? PiecePlacedCellType.lowAttackBoth : (flag2 ? PiecePlacedCellType.lowAttackYou : PiecePlacedCellType.unknown);
			case SpecialCellType.DMG_B:
				return flag ? PiecePlacedCellType.highAttackBoth : (flag2 ? PiecePlacedCellType.highAttackYou : PiecePlacedCellType.unknown);
			case SpecialCellType.SAVOID:
				return flag ? PiecePlacedCellType.nullifyBoth : (flag2 ? PiecePlacedCellType.nullifyYou : PiecePlacedCellType.unknown);
			default:
			{
				// Cells that are not special fall through to the tribe bonus.
				Tribe tribeBonus = cell.TribeBonus;
				bool flag3 = cardTribe == tribeBonus;
				switch (tribeBonus)
				{
				// An ALL bonus counts whatever the card's tribe is. A GOD, DEMON or DRAGON bonus
				// counts only when the card's tribe equals the bonus.
				case Tribe.ALL:
					return flag ? PiecePlacedCellType.allBoth : (flag2 ? PiecePlacedCellType.allYou : PiecePlacedCellType.unknown);
				case Tribe.GOD:
					return flag3 ? (flag ? PiecePlacedCellType.godBoth : (flag2 ? PiecePlacedCellType.godYou : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
				case Tribe.DEMON:
					return flag3 ? (flag ? PiecePlacedCellType.demonBoth : (flag2 ? PiecePlacedCellType.demonYou : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
				case Tribe.DRAGON:
					return flag3 ? (flag ? PiecePlacedCellType.dragonBoth : (flag2 ? PiecePlacedCellType.dragonYou : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
				default:
					return PiecePlacedCellType.unknown;
				}
			}
			}
		}
		public int CalcPlayerTurnCount(Dictionary<string, BattleKPI>.ValueCollection kpiAllWave)
		{
			// The sum runs over every wave, matching PiecePlacedCellCounts rather than the single
			// kpi.
			return kpiAllWave.Sum((BattleKPI kpi) => kpi.PlayerTurnCount);
		}
		public void InjectDataAsJson(JSONClass json)
		{
			// The skill1 keys carry the skill columns and the skill2 keys carry the combo columns.
			// regular_damage receives MaxPhysicalDamage. PlayerTurnCount and the cell counts are
			// not written here.
			json["hand_card_uqids"] = this.UniqueIDs;
			json["base_damages"] = this.PhysicsDamage;
			json["skill1_invoke_times"] = this.SkillTimes;
			json["skill2_invoke_times"] = this.ComboTimes;
			json["skill1_damages"] = this.SkillDamage;
			json["skill2_damages"] = this.ComboDamage;
			json["leader_card_id"] = this.LeaderCardID;
			json["finisher_card_id"] = this.FinisherID;
			json["max_damage"].AsInt = this.MaxDamage;
			json["regular_damage"].AsInt = this.MaxPhysicalDamage;
			json["special_damage"].AsInt = this.MaxSpecialDamage;
			json["avg_damage"].AsFloat = this.AverageDamage;
			json["avg_think_time_millsec"].AsFloat = (float)this.AverageThinkTime;
			json["max_combo"].AsInt = this.MaxComboCount;
			json["turn"].AsInt = this.LastTurnCount;
			json["turnover_cnt"].AsInt = this.TurnOverCount;
			json["got_corner_cnt"].AsInt = this.GotCornerCount;
			json["stamp_cnt"].AsInt = this.StampCount;
			json["combo_cnt"].AsInt = this.ComboTriggerCount;
		}
		public void InjectSpecialCellPlacedCount(JSONClass json, BattleKPIDTO battleKPIDTO)
		{
			// Counts are read from the battleKPIDTO argument, not from this instance. Each present
			// category is written under its enum name, and absent categories add no key.
			foreach (object obj in Enum.GetValues(typeof(PiecePlacedCellType)))
			{
				PiecePlacedCellType piecePlacedCellType = (PiecePlacedCellType)obj;
				if (battleKPIDTO.PiecePlacedCellCounts.ContainsKey(piecePlacedCellType))
				{
					json[piecePlacedCellType.ToString()].AsInt = battleKPIDTO.PiecePlacedCellCounts[piecePlacedCellType];
				}
			}
		}
	}
}
