/*
 * Applies kept, non-aura POISON skills of the turn region. HasToBeExec stores those that can
 * invoke in visitor.Invoked_9A and also requires self HP in the CALUCULATE_ALL context to be above
 * zero. Exec invokes each one and hands deadly-poison skills to state 9C.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    internal class TurnState_9A : TurnState
    {
        public TurnState_9A() : base("9A", "毒（スキル）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            visitor.Invoked_9A = InvokingSkills.Where(
                s => s.Type == SkillType.POISON && s.IsKeep && !s.IsAura && s.Region == mVisitor.TurnRegion &&
                     s.CanInvoke(mVisitor, visitor)).ToList();

            return mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) > 0 &&
                   visitor.Invoked_9A.Count > 0;
        }

        internal override void Exec(
            RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // State 9C is looked up only outside a clock-bomb traversal; during one, st9c is null
            // and no skill is copied across.
            var st9c = mVisitor.IsClockBombTraverse ? null : stateMachine.GetState("9C");

            visitor.Invoked_9A.ForEach(skill =>
                {
                    // スキル発動
                    skill.Invoke(skill, mVisitor, stateMachine);

                    // ClockBombの状態を検出する目的で9C遷移前に発動の場合はここに格納する
                    if (st9c != null && skill.SkillDef.IsDeadlyPoison() && !st9c.InvokingSkills.Contains(skill))
                        st9c.InvokingSkills.Add(skill);
                });
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_9A());
        }
    }
}
