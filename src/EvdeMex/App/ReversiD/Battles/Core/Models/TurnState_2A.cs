/*
 * Defines the draw-phase steps of a turn as TurnState classes run by the TurnStateMachine. 2A
 * fills the acting side's backstage, 2B fires its skills as it finds them, 2C to 2N each fire
 * skills of one kind, and 2K closes the phase. The 2C to 2N steps share SkillInvokingTurnState:
 * HasToBeExec picks the skills, stores them in that step's Invoked_ field on the RoutingVisitor
 * and decides whether the step runs. Exec then fires exactly that stored list, so HasToBeExec must
 * run before Exec in the same turn. Steps that change the backstage end by calling
 * UpdateBackStageBuffInfo.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 2A : ドロー
    /// The side taking the turn fills its backstage from its deck.
    /// </summary>
    class TurnState_2A : TurnState
    {
        public TurnState_2A() : base("2A", "ドロー") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            var drawn = new List<IBattleCard>();
            var deck = mVisitor.Deck_self;
            if (deck != null && deck.BackStage != null)
            {
                // Draws until the backstage holds ENTRY_SIZE cards or the deck runs out: with two
                // cards in the backstage and five in the deck there are two draws, with one in the
                // deck only one. The count is read again on each pass, so the loop relies on
                // RemoveThenDrawOne putting the card into the backstage.
                while (deck.BackStage.AllEntries.Count < AbstractBackStage.ENTRY_SIZE && deck.HasRestCard)
                {
                    var card = deck.RemoveThenDrawOne();
                    // A null draw ends the loop, since the backstage count would not grow.
                    if (card == null)
                    {
                        break;
                    }
                    drawn.Add(card);
                }
                // Runs once after all draws, and only when the side has a backstage.
                mVisitor.UpdateBackStageBuffInfo();
            }
            // Only the acting side draws here, so the opponent's new entries are always an empty
            // list; with no deck both lists are empty.
            visitor.NewEntry_self = drawn;
            visitor.NewEntry_opponent = new List<IBattleCard>();
        }

        public override TurnState Clone()
        {
            // CloneInternal copies the base state onto a fresh instance of the same class; every
            // step below does the same.
            return CloneInternal(new TurnState_2A());
        }
    }

    /// <summary>
    /// The steps of the turn's start where skills of a kind fire: each runs when one of its skills
    /// can fire, fires them all and keeps them in its Invoked_ list.
    /// </summary>
    abstract class SkillInvokingTurnState : TurnState
    {
        protected SkillInvokingTurnState(string name, string description) : base(name, description)
        {
            // Conditional, so the machine asks HasToBeExec before running the step.
            IsConditional = true;
        }

        protected abstract void SetInvoked(RoutingVisitor visitor, List<ISkill> skills);

        protected abstract List<ISkill> GetInvoked(RoutingVisitor visitor);

        /// <summary>
        /// None of the steps here overrides it, so each one also picks skills on a pass turn.
        /// </summary>
        protected virtual bool SkipOnPass { get { return false; } }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (SkipOnPass && mVisitor.IsPassTraverse)
            {
                // An empty list replaces the one from an earlier turn, so nothing stale is shown
                // or fired.
                SetInvoked(visitor, new List<ISkill>());
                return false;
            }
            // The list is stored even when the step then doesn't run.
            var skills = GetInvokableSkills(visitor, mVisitor);
            SetInvoked(visitor, skills);
            // Runs only when at least one skill can fire and the side's HP, counted with
            // everything, is above zero; at 0 HP the skills are stored but not fired.
            return skills.Count > 0 && mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Fires the list HasToBeExec stored rather than searching again, so the skills chosen
            // then are the ones fired.
            InvokeAll(GetInvoked(visitor), visitor, mVisitor, stateMachine);
        }
    }

    /// <summary>2B : 登場時スキル</summary>
    class TurnState_2B : TurnState
    {
        public TurnState_2B() : base("2B", "登場時スキル") { IsConditional = true; }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Unlike the steps below, the skills are searched for at Exec time rather than stored
            // beforehand.
            InvokeAll(GetInvokableSkills(visitor, mVisitor), visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_2B()); }
    }

    /// <summary>2C : 控えロック・解除</summary>
    class TurnState_2C : SkillInvokingTurnState
    {
        public TurnState_2C() : base("2C", "控えロック") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2C = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2C; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2C()); }
    }

    /// <summary>2D : 控えバフ（ターン開始）</summary>
    class TurnState_2D : SkillInvokingTurnState
    {
        public TurnState_2D() : base("2D", "控えバフ") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills)
        {
            // Clock bomb buffs go in their own list so the presentation can show them apart.
            visitor.Invoked_2D = skills.Where(s => !SkillUtils.IsClockBombSkill(s)).ToList();
            visitor.Invoked_2D_Clockbomb = skills.Where(SkillUtils.IsClockBombSkill).ToList();
        }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor)
        {
            // Normal buffs come first and clock bombs after, so clock bombs fire last; a null list
            // counts as empty.
            return (visitor.Invoked_2D ?? new List<ISkill>()).Concat(visitor.Invoked_2D_Clockbomb ?? new List<ISkill>()).ToList();
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            base.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
            // With no presentation the skills still fire; only the display is skipped.
            if (presentation != null && visitor.Invoked_2D_Clockbomb != null && visitor.Invoked_2D_Clockbomb.Count > 0)
            {
                presentation.SetInvokedClockBombBuff(visitor.Invoked_2D_Clockbomb);
            }
            // Buff info is refreshed after the buffs have changed the backstage.
            mVisitor.UpdateBackStageBuffInfo();
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_2D()); }
    }

    /// <summary>2E : 控えデバフ</summary>
    class TurnState_2E : SkillInvokingTurnState
    {
        public TurnState_2E() : base("2E", "控えデバフ") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2E = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2E; }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            base.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
            // The same refresh follows once the debuffs have fired.
            mVisitor.UpdateBackStageBuffInfo();
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_2E()); }
    }

    /// <summary>2F : 混乱</summary>
    class TurnState_2F : SkillInvokingTurnState
    {
        public TurnState_2F() : base("2F", "混乱") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2F = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2F; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2F()); }
    }

    /// <summary>2G : 回復（ターン開始）</summary>
    class TurnState_2G : SkillInvokingTurnState
    {
        public TurnState_2G() : base("2G", "回復（ターン開始）") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2G = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2G; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2G()); }
    }

    /// <summary>2H : 毒（ターン開始）</summary>
    class TurnState_2H : SkillInvokingTurnState
    {
        public TurnState_2H() : base("2H", "毒（ターン開始）") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2H = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2H; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2H()); }
    }

    /// <summary>2L : チャージ</summary>
    class TurnState_2L : SkillInvokingTurnState
    {
        public TurnState_2L() : base("2L", "チャージ") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2L = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2L; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2L()); }
    }

    /// <summary>2M : 呪い（控え）</summary>
    class TurnState_2M : SkillInvokingTurnState
    {
        public TurnState_2M() : base("2M", "呪い") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2M = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2M; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2M()); }
    }

    /// <summary>2N : 貫通</summary>
    class TurnState_2N : SkillInvokingTurnState
    {
        public TurnState_2N() : base("2N", "貫通") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_2N = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_2N; }
        public override TurnState Clone() { return CloneInternal(new TurnState_2N()); }
    }

    /// <summary>
    /// 2K : ドローフェーズ終了
    /// </summary>
    class TurnState_2K : TurnState
    {
        public TurnState_2K() : base("2K", "ドローフェーズ終了") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // The phase's end does nothing but refresh the backstage buff info once more.
            mVisitor.UpdateBackStageBuffInfo();
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_2K()); }
    }
}
