/*
 * Parses the outcome of a power-up from one JSON node. The result holds before/after pairs for
 * EXP, level, progress, gold, HP, attack, their plus values, remaining card counts and both skill
 * levels, together with the success degree, a campaign reward and the card as it is afterwards.
 * Every pair is built unconditionally in Parse with 0 as its default. The level-up flags can
 * therefore read them directly, and each flag is true only when After is strictly greater than
 * Before.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePowerUpResultModel : AppModel
	{
		public string BaseUqId { get; private set; }

		public PowerUpDegree SuccessDegree { get; private set; }

		public float Coefficient { get; private set; }

		public long NextLevelEXP { get; private set; }

		public long CurrentLevelEXP { get; private set; }

		/// <summary>
		/// 対象カード素材に対して使用したカード金額
		/// </summary>
		public ImmutableBeforeAfterModel<System.Int64> Gold { get; private set; }

		/// <summary>
		/// 対象カードの素材に対して使用した素材カードのトータルEXP
		/// </summary>
		public ImmutableBeforeAfterModel<System.Int64> EXP { get; private set; }

		/// <summary>
		/// 対象カードのレベル
		/// </summary>
		public ImmutableBeforeAfterModel<System.Int32> Level { get; private set; }

		/// <summary>
		/// 対象カードのレベルアップ内進捗度合
		/// </summary>
		public ImmutableBeforeAfterModel<float> EXPProgress { get; private set; }

		/// <summary>
		/// 対象カードのHP
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> HP { get; private set; }

		/// <summary>
		/// 対象カードに付与するHP増加値
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> HPPlus { get; private set; }

		/// <summary>
		/// 対象カードのATK
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> ATK { get; private set; }

		/// <summary>
		/// 対象カードに付与するATK
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> ATKPlus { get; private set; }

		/// <summary>
		/// 使用可能な通常カードの残り枚数
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> CurrentNormalCard { get; private set; }

		/// <summary>
		/// 使用可能な強化カードの残り枚数
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> CurrentReinforceCard { get; private set; }

		/// <summary>
		/// 対象素材によって変更されたスキルレベルデータ
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> PrimarySkillLevel { get; private set; }
		/// <summary>
		/// Secondary skill counterpart, built from the skill2_level key.
		/// </summary>
		public ImmutableBeforeAfterModel<Int32> SecondarySkillLevel { get; private set; }

		public ImmutableBeforeAfterModel<JSONNode> PrimarySkillEffectValue { get; private set; }
		public ImmutableBeforeAfterModel<JSONNode> SecondarySkillEffectValue { get; private set; }

		/// <summary>
		/// レベルアップしたかどうか
		/// </summary>
		public bool IsCardLevelUp { get { return this.Level.After > this.Level.Before; } }

		/// <summary>
		/// プライマリスキルLvアップしたかどうか
		/// </summary>
		public bool IsPrimarySkillLevelUp { get { return this.PrimarySkillLevel.After > this.PrimarySkillLevel.Before; } }

		/// <summary>
		/// セカンダリスキルLvアップしたかどうか
		/// </summary>
		public bool IsSecondarySkillLevelUp { get { return this.SecondarySkillLevel.After > this.SecondarySkillLevel.Before; } }

		/// <summary>
		/// キャンペーン報酬情報
		/// </summary>
		public ImmutableLiliaRewardModel LiliaReward { get; private set; }

		/// <summary>
		/// 強化したカードのModel
		/// </summary>
		public MutableCardModel CardAfter { get; private set; }

		public ImmutablePowerUpResultModel(JSONNode node)
		{
			this.Parse(node);
		}

		protected void Parse(JSONNode node)
		{
			this.BaseUqId = AppModel.ParseJSONValue<String>(node, "base_card_uqid", string.Empty);
			// A missing success_degree falls back to NORMAL and a missing success_coefficient
			// falls back to 1.0.
			this.SuccessDegree = AppModel.ParseEnum<PowerUpDegree>(node, "success_degree", PowerUpDegree.NORMAL);
			this.Coefficient = AppModel.ParseJSONValue<float>(node, "success_coefficient", 1.0f);
			// These two EXP figures are plain values, not before/after pairs.
			this.NextLevelEXP = AppModel.ParseJSONValue<long>(node, "next_level_exp", 0);
			this.CurrentLevelEXP = AppModel.ParseJSONValue<long>(node, "curr_level_exp", 0);


			// Each pair is built from the node and the key passed here; some keys differ from the
			// property names, such as attack for ATK and skill1_level for PrimarySkillLevel.
			this.EXP = new ImmutableBeforeAfterModel<long>(node, "exp", 0);
			this.Level = new ImmutableBeforeAfterModel<int>(node, "level", 0);
			this.EXPProgress = new ImmutableBeforeAfterModel<float>(node, "exp_progress", 0);
			this.Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0);
			this.HP = new ImmutableBeforeAfterModel<int>(node, "hp", 0);
			this.HPPlus = new ImmutableBeforeAfterModel<int>(node, "hp_plus", 0);
			this.ATK = new ImmutableBeforeAfterModel<int>(node, "attack", 0);
			this.ATKPlus = new ImmutableBeforeAfterModel<int>(node, "attack_plus", 0);
			this.CurrentNormalCard = new ImmutableBeforeAfterModel<int>(node, "curr_normal_card", 0);
			this.CurrentReinforceCard = new ImmutableBeforeAfterModel<int>(node, "curr_reinforce_card", 0);
			this.PrimarySkillLevel = new ImmutableBeforeAfterModel<int>(node, "skill1_level", 0);
			this.SecondarySkillLevel = new ImmutableBeforeAfterModel<int>(node, "skill2_level", 0);

			// Skill effect values come directly from the skill1 and skill2 value_before and
			// value_after entries and stay raw JSON nodes, so their shape is left to the reader.
			this.PrimarySkillEffectValue = new ImmutableBeforeAfterModel<JSONNode>(node["skill1_value_before"], node["skill1_value_after"]);
			this.SecondarySkillEffectValue = new ImmutableBeforeAfterModel<JSONNode>(node["skill2_value_before"], node["skill2_value_after"]);
			// The reward comes from CreateIfExists, given the key lilia_4 and the campaign entry.
			this.LiliaReward = ImmutableLiliaRewardModel.CreateIfExists("lilia_4", node["campaign"]);

			// The card after the power-up is read from the nested card_after node.
			this.CardAfter = new MutableCardModel(node["card_after"]);
		}
	}
}
