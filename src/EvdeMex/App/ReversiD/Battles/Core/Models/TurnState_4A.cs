/*
 * Runs the attack-preparation steps of a turn. 4A fixes the penetration flag, 4C fires at most one
 * placed skill, and 4D, 4E and 4F fire buff and combo skills. 4G multiplies the damage factors in
 * the DmgRegistry into the final attack, and 4H and 4J fire avoidance and pre-attack skills.
 * Conditional states store what they found in HasToBeExec, on the RoutingVisitor or, for 4E, in a
 * field of the state, and Exec fires that; so the check must come before Exec. Every state with
 * its own check or Exec does nothing on a pass. 4G's result depends on every factor registered
 * before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 4A : 攻撃準備
    /// The flips this piece makes are known: the penetration of the piece is fixed for the turn.
    /// </summary>
    class TurnState_4A : TurnState
    {
        public TurnState_4A() : base("4A", "攻撃準備") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            if (mVisitor.IsPassTraverse)
            {
                return;
            }
            // Called once per turn at this step, and skipped on a pass.
            mVisitor.FixPenetrateFlag();
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4A()); }
    }

    /// <summary>
    /// 4B : 配置スキル判定
    /// </summary>
    class TurnState_4B : TurnState
    {
        /// <summary>
        /// This state has no check or Exec of its own, so it behaves as the base TurnState does.
        /// </summary>
        public TurnState_4B() : base("4B", "配置スキル判定") { }

        public override TurnState Clone() { return CloneInternal(new TurnState_4B()); }
    }

    /// <summary>
    /// 4C : 配置スキル発動
    /// The skill of the piece put fires, when its condition holds; its effect comes here only when
    /// its definition names 4C (a damage comes at 5F, a heal at 5J).
    /// </summary>
    class TurnState_4C : TurnState
    {
        public TurnState_4C() : base("4C", "配置スキル発動") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Cleared first, so a skill from an earlier check is never fired when this check
            // returns false.
            visitor.Invoked_4C = null;
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }
            var skills = GetInvokableSkills(visitor, mVisitor);
            // Only one skill is taken: the placed piece's own skill when it is among the invokable
            // ones, otherwise the first invokable skill. For example, skills [A, P] with
            // PlacedSkill P pick P, while [A, B] pick A.
            visitor.Invoked_4C = skills.FirstOrDefault(skill => skill == mVisitor.PlacedSkill) ?? skills.FirstOrDefault();
            return visitor.Invoked_4C != null;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            var skill = visitor.Invoked_4C;
            // Records whether the chosen skill was the placed piece's own, since the fallback
            // above can pick another skill.
            visitor.InvokedPlacedSkill = skill == mVisitor.PlacedSkill;
            // The effect runs now only when the skill's definition lists this state's name among
            // its invoke timings. Otherwise the skill is dropped from InvokingSkills without
            // running here.
            if (skill.SkillDef.InvokeTiming.Contains(Name))
            {
                InvokeAll(new List<ISkill> { skill }, visitor, mVisitor, stateMachine);
            }
            else
            {
                // It fires here once, when it is placed; a kept one does not fire again each turn.
                InvokingSkills.Remove(skill);
            }
            // Reached from either branch, so a trap is handed to the trap combo manager even when
            // its effect does not run in this state.
            if (skill.IsTrap)
            {
                mVisitor.TrapComboStatusManager.InvokeTrap(skill);
            }
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4C()); }
    }

    /// <summary>4D : 配置スキルのバフ</summary>
    class TurnState_4D : TurnState
    {
        public TurnState_4D() : base("4D", "配置バフ") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // On a pass the list is set to an empty list rather than left from an earlier check,
            // so Exec always reads this call's result.
            visitor.Invoked_4D = mVisitor.IsPassTraverse ? new List<ISkill>() : GetInvokableSkills(visitor, mVisitor);
            return visitor.Invoked_4D.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(visitor.Invoked_4D, visitor, mVisitor, stateMachine);
            // Registered again after the skills have run, as 3A did before them. 4F repeats this
            // after its own skills.
            mVisitor.RegisterPlacedPieceBuffDebbuff();
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4D()); }
    }

    /// <summary>
    /// 4E : コンボ
    /// The combo skills of the pieces on the board fire one after another, each once a turn.
    /// </summary>
    class TurnState_4E : TurnState
    {
        public TurnState_4E() : base("4E", "コンボ") { IsConditional = true; }

        /// <summary>
        /// Shared between HasToBeExec and Exec: the check stores the next combo here and Exec fires
        /// it. Exec alone fires only what the last check found, and nothing when that was null.
        /// </summary>
        private ISkill _next;

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            _next = null;
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }
            // A skill already in Invoked_4E or Invoked_Combos is never chosen again, so each check
            // picks a new skill. The check turns false once every invokable combo has fired.
            _next = GetInvokableSkills(visitor, mVisitor)
                .FirstOrDefault(skill => !visitor.Invoked_4E.Contains(skill) && !visitor.Invoked_Combos.Contains(skill));
            return _next != null;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            var skill = _next;
            if (skill == null)
            {
                return;
            }
            // Both lists are filled before the skill runs, so the next check passes over it. Only
            // skills with a location add an entry to InvokedComboLoc.
            visitor.Invoked_4E.Add(skill);
            visitor.Invoked_Combos.Add(skill);
            if (skill.HasLocation)
            {
                mVisitor.InvokedComboLoc.Add(skill.Location);
            }
            InvokeAll(new List<ISkill> { skill }, visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4E()); }
    }

    /// <summary>4F : コンボのバフ</summary>
    class TurnState_4F : TurnState
    {
        public TurnState_4F() : base("4F", "コンボバフ") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Skills already in Invoked_AllSkills are left out, so a skill recorded as fired is
            // not fired again here. A pass gives an empty list.
            visitor.Invoked_4F = mVisitor.IsPassTraverse ? new List<ISkill>() :
                GetInvokableSkills(visitor, mVisitor).Where(skill => !visitor.Invoked_AllSkills.Contains(skill)).ToList();
            return visitor.Invoked_4F.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(visitor.Invoked_4F, visitor, mVisitor, stateMachine);
            mVisitor.RegisterPlacedPieceBuffDebbuff();
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4F()); }
    }

    /// <summary>
    /// 4G : 攻撃力確定
    /// The attack of the piece: its card's attack times the backstage buffs, the cell bonus, the
    /// buffs of this turn and the flip bonus (each flip after the first multiplies it by
    /// Battle.FLIP_BONUS); the protection of the other side lowers what hits.
    /// </summary>
    class TurnState_4G : TurnState
    {
        public TurnState_4G() : base("4G", "攻撃力確定") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            if (mVisitor.IsPassTraverse || mVisitor.Card == null)
            {
                return;
            }
            var reg = mVisitor.DmgRegistry;
            // Worked example: ATK_INIT 100, BUFF_DEBUFF 1.25, CELL_BUFF 1, BUFF_BONUS 1 and
            // FLIP_BONUS 1.1 give 137.5.
            var atk = reg.Value(DmgType.ATK_INIT)
                      * reg.Value(DmgType.BUFF_DEBUFF)
                      * reg.Value(DmgType.CELL_BUFF)
                      * reg.Value(DmgType.BUFF_BONUS)
                      * reg.Value(DmgType.FLIP_BONUS);
            // Decimal rounding half away from zero turns 137.5 into 138. A negative product is
            // clamped to 0, so the attack is never below zero.
            atk = Math.Max(0m, Math.Round(atk, MidpointRounding.AwayFromZero));
            reg.ResetAndRegister(DmgType.ATK_WITHOUT_PROTECTION, atk);
            // The attack before protection is kept as its own entry. The protected attack is that
            // value times PROTECTION_ATK, rounded again; for example, 138 times 0.5 gives 69.
            reg.ResetAndRegister(DmgType.ATK, Math.Round(atk * reg.Value(DmgType.PROTECTION_ATK), MidpointRounding.AwayFromZero));
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4G()); }
    }

    /// <summary>4H : 回避</summary>
    class TurnState_4H : TurnState
    {
        public TurnState_4H() : base("4H", "回避") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Same guard as 3I: a pass gives false, and otherwise the base check decides.
            return !mVisitor.IsPassTraverse && base.HasToBeExec(visitor, mVisitor);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            var skills = GetInvokableSkills(visitor, mVisitor);
            // The avoidance skills are stored on the model before they run, and the list holds
            // every skill the lookup returned.
            mVisitor.InvokedAvoidSkills = skills;
            InvokeAll(skills, visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4H()); }
    }

    /// <summary>4J : 攻撃前スキル</summary>
    class TurnState_4J : TurnState
    {
        public TurnState_4J() : base("4J", "攻撃前スキル") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Same pattern as 4D: an empty list on a pass, otherwise the skills found, kept for
            // Exec.
            visitor.Invoked_4J = mVisitor.IsPassTraverse ? new List<ISkill>() : GetInvokableSkills(visitor, mVisitor);
            return visitor.Invoked_4J.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(visitor.Invoked_4J, visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_4J()); }
    }
}
