/*
 * Turn state 5E strengthens skills through skills already on the board. HasToBeExec stores each
 * invoking skill whose CanInvoke passes and lets the state run only if that list is non-empty and
 * the own side's HP is above zero. Exec resolves each stored skill's HasSkillOnBoard target to a
 * region and filters the state machine's skills by the condition's filter and that region. It then
 * invokes the skill with the result.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

using System.Linq;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 5E : スキル強化
    /// 配置中スキルによるスキルの強化
    /// </summary>
    class TurnState_5E : TurnState
    {
        public TurnState_5E()
            : base(
                  "5E",
                  "スキル強化"
            )
        {
            IsConditional = true;
        }

        /// <summary>
        /// 実行条件
        /// </summary>
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // The list is assigned even when the HP check below fails.
            visitor.Invoked_5E = InvokingSkills.Where(s => s.CanInvoke(mVisitor, visitor)).ToList();
            // HP is measured for the own side before physical counter damage, and zero or negative
            // blocks the state.
            var hp = mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.BEFORE_PHYSICAL_COUNTER);
            return hp > 0 && visitor.Invoked_5E.Count > 0;
        }

        internal override void Exec(
            RoutingVisitor visitor,
            ModelVisitor mVisitor,
            TurnStateMachine stateMachine,
            ITurnStatePresentation presentation,
            IPresentationVisitorFactory pFactory)
        {
            visitor.Invoked_5E.ForEach(skill =>
            {
                // A skill without a HasSkillOnBoard condition is skipped and never invoked here.
                var skillCondition = skill.GetCondition<HasSkillOnBoard>();
                if (skillCondition == null)
                    return;

                var target = skillCondition.Target;
                // SELF maps to the skill's own region, ENEMY to the inverted region, and any other
                // target to Region.BOTH.
                var targetRegion =
                    target == SkillTarget.SELF ? skill.Region :
                    target == SkillTarget.ENEMY ? BattleUtils.InvertRegion(skill.Region) :
                    Region.BOTH;

                // With target BOTH the region test is bypassed; any other target keeps only skills
                // whose Region equals targetRegion, so a target that is neither SELF, ENEMY nor
                // BOTH requires Region.BOTH.
                var filterSkills = skillCondition.SkillFilter
                               .Filter(
                                   stateMachine.AllSkills,
                                   mVisitor.FLines,
                                   mVisitor.TrapComboStatusManager,
                                   mVisitor.IsClockBombTraverse,
                                   mVisitor.SummonInfos
                                 )
                               .Where(s => target == SkillTarget.BOTH || s.Region == targetRegion);

                // The filtered skills are materialized and passed as the extra argument of Invoke.
                skill.Invoke(skill, mVisitor, stateMachine, filterSkills.ToList());
            });
        }

        public override TurnState Clone()
        {
            // As in 5D, a fresh instance is passed to CloneInternal.
            return CloneInternal(new TurnState_5E());
        }
    }
}
