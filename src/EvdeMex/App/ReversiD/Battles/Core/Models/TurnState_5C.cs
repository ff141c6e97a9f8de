/*
 * Conditional turn state for piece protection. HasToBeExec narrows the invoking skills to those
 * that sit on the last flipped cell, have a FlippedSelf condition that can invoke, pass PR_S
 * verification and have no BySkillDamaged calc method. It keeps the first of these whose own
 * CanInvoke succeeds and reports the others as failed. Exec invokes the FlippedSelf skills on
 * flipped cells, guarded by Pass4C, then marks the chosen protecting skill dead. Exec depends on
 * the skill that HasToBeExec stored on the visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターン状態-駒防御
    /// </summary>
    class TurnState_5C : TurnState
    {
        public TurnState_5C() : base("5C", "駒防御")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }
            // First stage: the skill must be on the last flipped cell and hold a FlippedSelf
            // condition whose CanInvoke passes with false as its last argument.
            List<ISkill> can = InvokingSkills.Where((skill) => {
                Core.Skills.ISkillCondition condition = Skills.Skill.GetSkillCondition<FlippedSelf>(skill);
                return skill.Location.Equals(visitor.Flipped.Last().Location) && condition != null && condition.CanInvoke(skill, mVisitor, visitor, false);
            }).ToList();
            // Second stage keeps only skills that pass PR_S verification and lack a BySkillDamaged
            // calc method.
            List<ISkill> nonDamaged = can.Where((skill) => SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && Skills.Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null).ToList();
            List<ISkill> can2 = nonDamaged.Where((skill) => skill.CanInvoke(mVisitor, visitor)).ToList();
            // Only one skill protects; FirstOrDefault yields null when none can invoke, which
            // makes this method return false.
            visitor.Invoked_5C_PieceProtection = can2.FirstOrDefault();
            // Skills that passed both stages but fail their own CanInvoke count as failed
            // protections; with 3 candidates and 2 invocable, 1 is reported.
            visitor.AddFailedPieceProtection(nonDamaged.Except(can2).ToList());
            return visitor.Invoked_5C_PieceProtection != null;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Pass4C limits this invocation to once per routing visitor, even if Exec runs again.
            if (!visitor.Pass4C)
            {
                visitor.Pass4C = true;
                // Unlike HasToBeExec, this matches any cell in FLines.Flips, not only the last
                // flipped one.
                InvokingSkills.Where((skill) => SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && SkillUtils.GetCondition<FlippedSelf>(skill) != null && mVisitor.FLines.Flips.Any((cell)=>skill.Location.Equals(cell.Location))).ToList().ForEach((skill) => skill.Invoke(skill, mVisitor, stateMachine));
            }
            if (visitor.Invoked_5C_PieceProtection != null)
            {
                // The skill that gave the protection is marked dead after use.
                visitor.Invoked_5C_PieceProtection.IsDead = true;
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5C());
        }
    }
}
