/*
 * Heals the skill owner's side or the other side by the calc method's value times the skill's
 * enhancement total, then logs the healed amount.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
	/// <summary>
	/// 回復.
	/// </summary>
	public class Heal : AbstractSkillEffect
	{
		/// <summary>
		/// 初期化コンストラクタ.
		/// </summary>
		public Heal() : base(null) { }

		/// <summary>
		/// スキル種別.
		/// </summary>
		[JsonIgnore]
		public override SkillType Type => SkillType.HEAL;

		/// <summary>
		/// スキル発動.
		/// </summary>
		/// <param name="skill">スキル.</param>
		/// <param name="turnModel">ターンモデル.</param>
		/// <param name="stateMachine">状態マシン.</param>
		/// <param name="method">算出方法.</param>
		public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
		{
			// Example: a method value of 10 with an enhancement total of 2 gives a heal of 20.
			var eval = turnModel.EnhanceValues.GetEnhanceTotal(skill);
			var totalHeal = method.Value(turnModel) * eval;
			// On the skill owner's own turn the heal goes to the turn player; otherwise it goes to
			// the turn player's opponent.
			if (skill.Region == turnModel.TurnRegion)
			{
				turnModel.HealToSelf(skill, totalHeal);
			}
			else
			{
				turnModel.HealToOpponent(skill, totalHeal);
			}

			if (!turnModel.IsInvokedCompositeChild(skill))
			{
				// Unlike the debuff, the KPI entry records the actual heal amount.
				turnModel.AddKPILog(skill, totalHeal);
			}
		}

		public override int GetHashCode() => base.GetHashCode();

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			// Two heals are equal only if base equality holds and the other object is also a Heal.
			var cmp = obj as Heal;
			return cmp is null ? false : cmp.Type == Type;
		}
	}
}
