/*
 * Registers a debuff as a buff entry on one or more target cards, chosen by the configured range.
 * Settings come either from a JSON parameter string, with defaults for missing keys, or from the
 * JSON constructor. Invoke picks targets in one of three ways: the placed card, filtered backstage
 * cards of one deck, or matching board cards. It then logs a KPI entry unless the skill runs as a
 * composite child.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
	/// <summary>
	/// ATKデバフ.
	/// </summary>
	public class DeBuff : AbstractSkillEffect
	{
		/// <summary>
		/// 効果範囲.
		/// </summary>
		[JsonProperty]
		protected SkillRange _range;

		/// <summary>
		/// 部族.
		/// </summary>
		[JsonProperty]
		private Tribe _tribe;

		/// <summary>
		/// ATK閾値.
		/// </summary>
		[JsonProperty]
		private int _absl;

		/// <summary>
		/// フィルター.
		/// </summary>
		[JsonProperty]
		private FilterBySymbol _filter;

		/// <summary>
		/// スキル効果JSON文字列からの初期化.
		/// </summary>
		/// <param name="param">文字列パラメータ.</param>
		public DeBuff(string param = null) : base(param)
		{
			// With no parameter string, every field keeps its type default.
			if (param is null) return;

			var node = SimpleJSON.JSON.Parse(param);
			// Missing keys fall back to backstage range, all tribes and an ATK threshold of 0.
			_range = SkillParamParser.Parse<SkillRange>("range", node, SkillRange.BACKSTAGE);
			_tribe = SkillParamParser.Parse<Tribe>("tribe", node, Tribe.ALL);
			_absl = SkillParamParser.Parse<int>("absl", node, 0);
			_filter = new FilterBySymbol(node);
		}

		/// <summary>
		/// 初期化コンストラクタ.
		/// </summary>
		/// <param name="range">効果範囲.</param>
		/// <param name="tribe">部族.</param>
		/// <param name="filter">フィルター.</param>
		[JsonConstructor]
		public DeBuff(SkillRange range, Tribe tribe, FilterBySymbol filter) : base(null)
		{
			_range = range;
			_tribe = tribe;
			_filter = filter;
		}

		/// <summary>
		/// スキル種別.
		/// </summary>
		[JsonIgnore]
		public override SkillType Type => SkillType.DEBUFF;

		/// <summary>
		/// 効果発動.
		/// </summary>
		/// <param name="skill">スキル.</param>
		/// <param name="turnModel">ターンモデル.</param>
		/// <param name="stateMachine">状態マシン.</param>
		/// <param name="method">算出方法.</param>
		public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
		{
			if (_range == SkillRange.PLACED)
			{
				// Targets only the card being placed; the amount is the calc method's value scaled
				// by Bonus.
				turnModel.RegisterBuff(turnModel.Card.UqId, skill, method.Value(turnModel) * Bonus, skill.IsKeep);
			}
			else if (_range == SkillRange.BACKSTAGE)
			{
				// When the turn belongs to the skill's side, the opponent's backstage is targeted;
				// otherwise the turn player's own backstage is.
				var deck = turnModel.TurnRegion == skill.Region ? turnModel.Deck_opponent : turnModel.Deck_self;
				var backStageCards = deck.BackStage.AllEntries;

				// Returning here also skips the KPI log below.
				if (backStageCards is null) return;

				// The symbol filter runs first, then ATK must reach the threshold; with absl 3,
				// ATK 3 passes and ATK 2 does not. ToList builds the target list before any buff
				// is registered.
				_filter.Value(turnModel, skill, backStageCards)
					.Where(c => c.ATK >= _absl)
					.Where(c => _tribe == Tribe.ALL || c.Tribe == _tribe)
					.ToList()
					.ForEach(c =>
					{
						turnModel.RegisterBuff(c.UqId, skill, method.Value(turnModel) * Bonus, skill.IsKeep);
					});

			}
			else
			{
				// Any other range targets board cards outside the turn region whose secondary
				// skill exists and is not primary. This branch filters only by tribe, not by the
				// symbol filter or the ATK threshold.
				turnModel.Board.FilledCells
					.Where(cell => cell.Region != turnModel.TurnRegion)
					.Where(cell => cell.HasCard && cell.Card.Skill_Secondary != null)
					.Where(cell => cell.Card.Skill_Secondary.IsPrimary == false)
					.Where(cell => cell.Card.Tribe == _tribe || _tribe == Tribe.ALL)
					.ToList()
					.ForEach(cell =>
					{
						turnModel.RegisterBuff(cell.Card.UqId, skill, method.Value(turnModel) * Bonus, skill.IsKeep);
					});
			}

			// The KPI entry for a debuff always records 0.
			if (!turnModel.IsInvokedCompositeChild(skill))
			{
				turnModel.AddKPILog(skill, 0);
			}
		}

		/// <summary>
		/// Equals narrows base equality with an extra check, so reusing the base hash keeps equal
		/// objects hashing alike.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			var cmp = obj as DeBuff;
			return cmp is null ? false : cmp.Type == Type;
		}
	}
}
