/*
 * Holds power-up parameters parsed from a JSON node for one target card: the EXP level table, the
 * EXP and gold rates, and the skill level-up rate lists. It computes previews from them for a
 * target card and a list of material cards. CalculateObtainEXPAfter is the shared base: the level,
 * next-level, progress and capped-EXP methods add its result to the card's EXP and compare that
 * total with EXPTable. The skill rate methods combine the per-level lists with PowerUpValidator
 * bonuses. The HP and ATK plus methods sum skill parameters through two private helpers and clamp
 * the sums to the room left on the card.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePowerUpCheckModel : AppModel
	{
		public string TargetCardId { get; private set; }

		/// <summary>
		/// Cumulative EXP thresholds read from exp_table; the level methods count entries up to the
		/// first one above a total, so the count matches a level only when the entries ascend.
		/// </summary>
		public List<long> EXPTable { get; private set; }

		/// <summary>
		/// The last table entry is the EXP cap; reading it needs a non-empty table.
		/// </summary>
		public long MaxEXP { get { return this.EXPTable[this.EXPTable.Count - 1]; } }

		public double EXPMultiplyRate { get; private set; }

		public double EventEXPRate { get; private set; }

		public double EXPMaxLevelRate { get; private set; }

		public double EXPElementBonusRate { get; private set; }

		public double EventGoldRate { get; private set; }

		/// <summary>
		/// The Base lists are indexed by the target card's current skill level, and the Add lists
		/// by a matching material's skill level minus one.
		/// </summary>
		public List<double> PrimarySkillLevelUpBaseRate { get; private set; }
		public List<double> PrimarySkillLevelUpAddRate { get; private set; }

		public List<double> SecondarySkillLevelUpBaseRate { get; private set; }
		public List<double> SecondarySkillLevelUpAddRate { get; private set; }

		public ImmutablePowerUpCheckModel(string cardId, JSONNode node)
		{
			this.TargetCardId = cardId;
			this.Parse(node);
		}

		/// <summary>
		/// 強化に必要なゴールドを計算する
		/// 
		/// 現カードレベル * 素材枚数 * カードタイプ係数 * 100 * イベント係数 * 四捨五入
		/// </summary>
		public long CalculateNeedGold(ImmutableCardModel card, int numOfMaterials)
		{
			int currLevel = card.Level;
			double typeCoefficient = card.CoefficientNeedPowerUpGold;

			// Example: level 10, 3 materials, coefficient 1.5 and event rate 1.0 give 100 * 10 * 3
			// * 1.5 = 4500; halves round away from zero.
			return (long)Math.Round(100 * currLevel * numOfMaterials * typeCoefficient * this.EventGoldRate, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 素材カードを強化に使用した際に次のレベルに到達するための経験値を計算する（素材カードの合計値）
		/// （次のレベルにつき必要なEXP - 取得経験値）
		/// 
		/// 
		/// </summary>
		/// <returns></returns>
		public long CalculateNextLevelEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
		{
			// With table [0, 100, 300, 600] and a projected total of 250, the reached count is 2,
			// so EXPTable[2] = 300 and 50 remains.
			var afterLevel = this.CalculateAtainLevelAfter(card, materials);
			long nextEXP = 0;
			// Once every threshold is reached the count equals the table size, nextEXP stays 0 and
			// the Max below returns 0.
			if (afterLevel < this.EXPTable.Count)
			{
				nextEXP = this.EXPTable[afterLevel];
			}

			var afterExp = this.CalculateObtainEXPAfter(card, materials) + card.EXP;
			return Math.Max(0, (nextEXP - afterExp));
		}

		/// <summary>
		/// 強化に使用した際に到達する可能性があるレベルを返す
		/// </summary>
		/// <returns></returns>
		public int CalculateAtainLevelAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
		{
			// Counts the thresholds at or below the projected total and stops at the first larger
			// one; a total below the first entry gives 0.
			var afterExp = card.EXP + this.CalculateObtainEXPAfter(card, materials);
			int after = 0;
			foreach (var exp in this.EXPTable)
			{
				if (exp > afterExp)
				{
					break;
				}

				after++;
			}

			return after;
		}

		/// <summary>
		/// 強化に使用した時に、必要経験値に到達するまでの進捗率を返す
		/// </summary>
		/// <returns></returns>
		public float CalculateEXPProgressAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
		{
			long exp = this.CalculateObtainEXPAfter(card, materials);
			// No gain, or a non-positive span below, returns the card's current progress
			// unchanged.
			if (exp <= 0)
			{
				return card.EXPProgress;
			}

			// The span counted as 100 percent is the card's EXP plus NextLevelEXP minus
			// CurrentLevelEXP, all read from the card.
			float levelDiff = card.EXP + card.NextLevelEXP - card.CurrentLevelEXP;
			if (levelDiff <= 0)
			{
				return card.EXPProgress;
			}

			// 現在取得している経験値からレベル内での経験値を引く
			float now = (card.EXP + exp - card.CurrentLevelEXP);
			now = Math.Max(0, now);

			// 取得しているポイントを次のレベルまでに必要なポイントで割る
			return Math.Min(100, ((float)now / levelDiff) * 100);
		}

		/// <summary>
		/// 素材カードの経験値の合計を計算する
		/// （各素材カードの（元の経験値 + 素材に使用されることによる経験値） * レベルMAX時の獲得経験値補正値 * 同属性の場合の獲得経験値補正値）
		/// </summary>
		/// <returns></returns>
		public long CalculateObtainEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
		{
			// Sums per-material EXP as a double and rounds once at the end, so fractions from
			// several materials add up before rounding.
			double i = 0;
			foreach (var elm in materials)
			{
				var isSameTribe = elm.Tribe == card.Tribe;

				// 特殊な素材は元々の計算式に当てはまらないので、ここで個別に経験値を指定できる
				if (elm.SpecialEXP > 0)
				{
					// A positive SpecialEXP replaces the formula; only the same-tribe bonus
					// applies to it, not the max-level rate.
					i += elm.SpecialEXP * (isSameTribe ? this.EXPElementBonusRate : 1.0);
				}
				else
				{
					// （（素材のもとのExp + （素材のレベルアップに要したExp * MultiplyExpRate）） * Max時補正 * 同属性補正）
					i += (elm.BaseEXP + (elm.EXP * this.EXPMultiplyRate))
						* (elm.IsMaxLevel ? this.EXPMaxLevelRate : 1.0)
						* (isSameTribe ? this.EXPElementBonusRate : 1.0);
				}
			}

			// Example: BaseEXP 100, EXP 200, EXPMultiplyRate 0.5, max-level rate 1.5 and
			// same-tribe bonus 1.2 give (100 + 100) * 1.5 * 1.2 = 360; that sum is multiplied by
			// EventEXPRate and rounded half away from zero.
			return (long)Math.Round(i * this.EventEXPRate, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 素材カードの経験値の合計を計算する
		/// （CalculateObtainEXPAfterの結果をそのままではなく最大レベル上限を加味しています）
		/// </summary>
		/// <returns></returns>
		public long CalculateActualObtainEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
		{
			var obtainEXP = this.CalculateObtainEXPAfter(card, materials);
			var actualEXP = obtainEXP + card.EXP;
			// Caps the gain so that card EXP plus gain never passes MaxEXP: card EXP 500, a gain
			// of 360 and MaxEXP 600 return 100.
			if (actualEXP > this.MaxEXP)
			{
				return this.MaxEXP - card.EXP;
			}
			return obtainEXP;
		}

		public bool ContainARankNormalCards(List<ImmutableCardModel> materials)
		{
			foreach (var material in materials)
			{
				// Returns true at the first material of rarity A or above whose card type differs
				// from the reinforce type in StaticData; an empty list gives false.
				if ((int)material.RarityType >= (int)RarityType.A && material.CardType != StaticData.Instance.ReinforceCardType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 自身のスキルレベル
		/// baseRation + 素材が一定の条件である際に付与される係数の合計
		///
		/// ※ただし以下の場合-1を返す
		/// ・自身のスキルが最大スキルレベルに到達している場合
		/// ・自身がスキルを持たない場合
		/// 
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public double CalculatePrimarySkillLevelUpRate(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			// スキルを持っていない場合-1
			if (baseCard.Skill_Primary == NullSkillDef.Instance || baseCard.Skill_Primary == null)
			{
				return -1;
			}

			// すでにスキルが最大値に到達している場合-1
			if (baseCard.Skill_Primary.IsMaxLevel)
			{
				return -1;
			}

			var rate = 0.0;
			foreach (var card in materials)
			{
				// 自身とスキルが同じ場合加算
				if (card.SkillID_Primary == baseCard.SkillID_Primary)
				{
					// Level 1 reads index 0, so the Add list needs an entry for every skill level
					// a material can have.
					rate += this.PrimarySkillLevelUpAddRate[card.SkillLevel_Primary - 1];
				}

				// The fairy bonus is added for every material, whether or not its skill matches.
				rate += PowerUpValidator.GetSkillFairyLevelUpRate(baseCard, card);
			}
			// The base rate is added only when some material contributed, so a result of 0.0 means
			// no chance from these materials.
			if (rate == 0.0)
			{
				return 0.0;
			}

			// 自身とスキルが同じ素材が含まれていれば、
			// 自身のスキルレベルによって設定された基本倍率を加算する
			rate += this.PrimarySkillLevelUpBaseRate[baseCard.SkillLevel_Primary];
			return rate;
		}

		/// <summary>
		/// 自身のスキルレベル
		/// baseRation + 素材が一定の条件である際に付与される係数の合計
		///
		/// ※ただし以下の場合-1を返す
		/// ・自身のスキルが最大スキルレベルに到達している場合
		/// ・自身がスキルを持たない場合
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public double CalculateSecondarySkillLevelUpRate(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			// スキルを持っていない場合-1
			if (baseCard.Skill_Secondary == NullSkillDef.Instance || baseCard.Skill_Secondary == null)
			{
				return -1;
			}

			// すでにスキルが最大値に到達している場合-1
			if (baseCard.Skill_Secondary.IsMaxLevel)
			{
				return -1;
			}

			// Same steps as the primary version, using the secondary skill, its two rate lists and
			// the combo-skill fairy bonus.
			var rate = 0.0;
			foreach (var card in materials)
			{
				// 自身とスキルが同じ場合加算
				if (card.SkillID_Secondary == baseCard.SkillID_Secondary)
				{
					rate += this.SecondarySkillLevelUpAddRate[card.SkillLevel_Secondary - 1];
				}

				rate += PowerUpValidator.GetComboSkillFairyLevelUpRate(baseCard, card);
			}
			if (rate == 0.0)
			{
				return 0.0;
			}

			// 自身とスキルが同じ素材が含まれていれば、
			// 自身のスキルレベルによって設定された基本倍率を加算する
			rate += this.SecondarySkillLevelUpBaseRate[baseCard.SkillLevel_Secondary];
			return rate;
		}

		/// <summary>
		/// PLUS HP → HP増加のセットスキル持ちのみ
		/// 合成カードの合計のHP増加値
		/// </summary>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateHPPlus(List<ImmutableCardModel> materials)
		{
			// Adds the plus values of both skills of every material; an empty list gives 0.
			return 
				materials.Sum(card => this.GetHPPlusBySkill(card.Skill_Primary)) +
				materials.Sum(card => this.GetHPPlusBySkill(card.Skill_Secondary));
		}

		/// <summary>
		/// PLUS HP → HP増加のセットスキル持ちのみ
		/// 単素材カードのHP増加値
		/// </summary>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateHPPlus(ImmutableCardModel material)
		{
			// Wraps the single card in a list so it goes through the same summation.
			return this.CalculateHPPlus(new List<ImmutableCardModel>() { material });
		}

		/// <summary>
		/// PLUS ATK → ATK増加のセットスキル持ちのみ
		/// 合成カードの合計のATK増加値
		/// </summary>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateATKPlus(List<ImmutableCardModel> materials)
		{
			return
				materials.Sum(card => this.GetAttackPlusBySkill(card.Skill_Primary)) +
				materials.Sum(card => this.GetAttackPlusBySkill(card.Skill_Secondary));
		}

		/// <summary>
		/// PLUS ATK → ATK増加のセットスキル持ちのみ
		/// 単素材カードのATK増加値
		/// </summary>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateATKPlus(ImmutableCardModel material)
		{
			return this.CalculateATKPlus(new List<ImmutableCardModel>() { material });
		}

		/// <summary>
		/// 対象カードが合成によって増加する可能性があるHPの値
		/// （実際にHPが増加する値はこれより小さいことがあります）
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateAvailableHPPlus(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			var plusHP = this.CalculateHPPlus(materials);
			
			// Clamps to the room left on the card: MaxHPPlus 100 and HPPlus 80 allow at most 20,
			// and a negative sum becomes 0.
			return UnityEngine.Mathf.Clamp(plusHP, 0, 
				baseCard.MaxHPPlus - baseCard.HPPlus);
		}

		/// <summary>
		/// 対象カードが合成によって増加する可能性があるATKの値
		/// （実際にATKが増加する値はこれより小さいことがあります）
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public int CalculateAvailableATKPlus(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			var plus = this.CalculateATKPlus(materials);
			// Same clamp as the HP version, using MaxAttackPlus and AttackPlus.
			return UnityEngine.Mathf.Clamp(plus, 0,
				baseCard.MaxAttackPlus - baseCard.AttackPlus);
		}

		/// <summary>
		/// HP+増加可能かどうか
		/// （合成の結果HP増加する）
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public bool AddablePlusHP(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			var maxPlusHP = baseCard.MaxHPPlus - baseCard.HPPlus;
			if (maxPlusHP <= 0)
			{
				// 対象カードのHP増加が最大値に達している→増加できない
				return false;
			}

			var availablePlusHP = this.CalculateAvailableHPPlus(baseCard, materials);
			// True only while room remains after the gain: with 20 free, a clamped gain of 20
			// gives afterMax 0 and false, while a gain of 10, or none, gives true.
			var afterMax = maxPlusHP - availablePlusHP;

			if (afterMax <= 0)
			{
				// 期待値の増加+現在増加値が最大値以上に達している
				return false;
			}

			return true;
		}

		/// <summary>
		/// ATK+増加可能かどうか
		/// （合成の結果ATK増加する）
		/// </summary>
		/// <param name="baseCard"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		public bool AddablePlusATK(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
		{
			var maxPlus = baseCard.MaxAttackPlus - baseCard.AttackPlus;
			if (maxPlus <= 0)
			{
				// 対象カードのATK増加が最大値に達している→増加できない
				return false;
			}

			var availablePlus = this.CalculateAvailableATKPlus(baseCard, materials);
			// Same rule as AddablePlusHP, applied to the attack values.
			var afterMax = maxPlus - availablePlus;

			if (afterMax <= 0)
			{
				// 期待値の増加+現在増加値が最大値以上に達している
				return false;
			}

			return true;
		}

		/// <summary>
		/// HPPLUSの効果が有効かどうか
		/// （カードのスキルにHPが増加する効果があったら、この合成は有効です）
		/// </summary>
		public bool HasHPlusSkill(ICard card)
		{
			// A card counts when either of its two skills yields a positive HP plus.
			return this.GetHPPlusBySkill(card.Skill_Primary) > 0
				|| this.GetHPPlusBySkill(card.Skill_Secondary) > 0;
		}

		/// <summary>
		/// ATKPLUSの効果が有効かどうか
		/// （カードのスキルにATKが増加する効果があったら、この合成は有効です）
		/// </summary>
		public bool HasATKPlusSkill(ICard card)
		{
			return this.GetAttackPlusBySkill(card.Skill_Primary) > 0
				|| this.GetAttackPlusBySkill(card.Skill_Secondary) > 0;
		}

		private void Parse(JSONNode node)
		{
			// Each rate defaults to 1.0 when its key is missing, so an absent key leaves results
			// unscaled.
			this.EXPMultiplyRate = AppModel.ParseJSONValue<double>(node, "exp_multiply_rate", 1.0);
			this.EventEXPRate = AppModel.ParseJSONValue<double>(node, "event_exp_rate", 1.0);
			this.EventGoldRate = AppModel.ParseJSONValue<double>(node, "event_gold_rate", 1.0);
			this.EXPMaxLevelRate = AppModel.ParseJSONValue<double>(node, "exp_max_level_rate", 1.0);
			this.EXPElementBonusRate = AppModel.ParseJSONValue<double>(node, "exp_element_bonus_rate", 1.0);

			// CardLevelUpTable
			this.EXPTable = new List<long>();
			if (AppModel.ValidateJSONValue(node, "exp_table") == true)
			{
				foreach (JSONNode exp in node["exp_table"].AsArray)
				{
					// Entries are read as int and widened to long when added.
					this.EXPTable.Add(exp.AsInt);
				}
			}

			this.PrimarySkillLevelUpBaseRate = new List<double>();
			this.PrimarySkillLevelUpAddRate = new List<double>();
			this.SecondarySkillLevelUpBaseRate = new List<double>();
			this.SecondarySkillLevelUpAddRate = new List<double>();

			// Each add-rate list is read only when the matching base-rate key validates; otherwise
			// both lists stay empty.
			if (AppModel.ValidateJSONValue(node, "skill1_level_up_base_rate") == true)
			{
				foreach (JSONNode rate in node["skill1_level_up_base_rate"].AsArray)
				{
					this.PrimarySkillLevelUpBaseRate.Add(rate.AsDouble);
				}

				foreach (JSONNode rate in node["skill1_level_up_add_rate"].AsArray)
				{
					this.PrimarySkillLevelUpAddRate.Add(rate.AsDouble);
				}
			}

			if (AppModel.ValidateJSONValue(node, "skill2_level_up_base_rate") == true)
			{
				foreach (JSONNode rate in node["skill2_level_up_base_rate"].AsArray)
				{
					this.SecondarySkillLevelUpBaseRate.Add(rate.AsDouble);
				}

				foreach (JSONNode rate in node["skill2_level_up_add_rate"].AsArray)
				{
					this.SecondarySkillLevelUpAddRate.Add(rate.AsDouble);
				}
			}

		}

		/// <summary>
		/// スキルPlus HP系スキルによって増加するHP
		/// </summary>
		/// <returns></returns>
		private int GetHPPlusBySkill(ISkillDef skill)
		{
			// Plus HPはスキル名を見て判定する
			if (skill.Type == SkillType.STATUSUP && (skill.Id.Contains("HUP_") || skill.Id.Contains("HAUP_")))
			{
				// Only STATUSUP skills whose Id contains HUP_ or HAUP_ count; the amount is the
				// skill's absl parameter, parsed with 0 as the default.
				return Battles.Core.Skills.SkillParamParser.Parse<int>("absl", skill.Param, 0);
			}
			return 0;
		}

		/// <summary>
		/// スキルPlus ATK系スキルによって増加するATK
		/// </summary>
		/// <returns></returns>
		private int GetAttackPlusBySkill(ISkillDef skill)
		{
			// Plus ATKはスキル名を見て判定する
			if (skill.Type == SkillType.STATUSUP && (skill.Id.Contains("AUP_") || skill.Id.Contains("HAUP_")))
			{
				// Ids containing HAUP_ also match here, so such a skill adds to both the HP and
				// the ATK totals.
				return Battles.Core.Skills.SkillParamParser.Parse<int>("absl", skill.Param, 0);
			}
			return 0;
		}
	}
}
