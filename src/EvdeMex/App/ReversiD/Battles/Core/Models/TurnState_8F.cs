/*
 * Applies healing for the turn region. HasToBeExec takes from InvokingSkills the non-aura HEAL
 * skills of the turn region that are kept or listed in Invoked_AllSkills and that can invoke, and
 * stores them in visitor.Invoked_8F. Exec invokes that list in the visitor's recorded order and
 * then snapshots heal damage.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    internal class TurnState_8F : TurnState
    {
        public TurnState_8F() : base("8F", "回復（スキル）リジェネ（スキル）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            visitor.Invoked_8F = InvokingSkills.Where(
                skill => skill.Region == mVisitor.TurnRegion && skill.Type == SkillType.HEAL && !skill.IsAura &&
                         (skill.IsKeep || visitor.Invoked_AllSkills.Contains(skill)) &&
                         skill.CanInvoke(mVisitor, visitor)).ToList();

            // Invoked_8F is assigned even when this returns false; healing is skipped when self HP
            // after drain is zero or below, even if skills qualified.
            return mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_DRAIN) > 0 &&
                   visitor.Invoked_8F.Count > 0;
        }

        internal override void Exec(
            RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // The list is sorted before iterating, so heals apply in the order the visitor
            // recorded.
            visitor.SortAsInvokedOrder(visitor.Invoked_8F);

            visitor.Invoked_8F.ForEach(skill =>
                {
                    // スキル発動
                    skill.Invoke(skill, mVisitor, stateMachine);

                    // Only skills that are both non-kept and primary are marked dead; kept or
                    // non-primary skills stay alive.
                    if (!skill.IsKeep && skill.IsPrimary)
                    {
                        skill.IsDead = true;
                    }
                });

            mVisitor.SnapshootDMG(DmgType.HEAL);
            mVisitor.SnapshootDMG(DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_8F());
        }
    }
}
