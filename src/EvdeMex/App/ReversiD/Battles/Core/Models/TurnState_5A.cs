/*
 * Runs the shooting and after-shot steps of a turn. 5A takes the flipped pieces one per Exec, and
 * the states from 5F to 7A fire skill lists. Most of those states share ListedSkillTurnState: it
 * picks the candidates, stores them on the RoutingVisitor, and fires only when the list is not
 * empty and the own side still has HP. Some states then snapshot a damage or heal type once their
 * skills have run. 5G stays outside the shared base and looks its skills up again in Exec.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 5A : 攻撃（次の駒）
    /// The shot goes to the next piece of the flip lines; 5B flips it. The loop 5A-5B(-5C) runs
    /// once for each flipped piece.
    /// </summary>
    class TurnState_5A : TurnState
    {
        public TurnState_5A() : base("5A", "攻撃") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // True while fewer pieces have been shot than the flip lines hold. Null lines or a
            // null flip list mean there is nothing to shoot.
            return !mVisitor.IsPassTraverse && mVisitor.FLines != null && mVisitor.FLines.Flips != null
                   && visitor.Flipped.Count < mVisitor.FLines.Flips.Count;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Rechecked, so an extra Exec after the last piece adds nothing and cannot index past
            // the end of Flips.
            if (!HasToBeExec(visitor, mVisitor))
            {
                return;
            }
            // Flipped.Count is the index of the next piece, so pieces are taken in the order of
            // Flips.
            visitor.Flipped.Add(mVisitor.FLines.Flips[visitor.Flipped.Count]);
            // With three flips, ShootEnd stays false after the first and second Exec. After the
            // third, Flipped.Count is 3, ShootEnd becomes true, and the check returns false from
            // then on.
            visitor.ShootEnd = visitor.Flipped.Count == mVisitor.FLines.Flips.Count;
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_5A()); }
    }

    /// <summary>
    /// Base of the states that fire a stored skill list. Subclasses say where the list lives on the
    /// RoutingVisitor, whether it runs on a pass, and which skills are candidates.
    /// </summary>
    abstract class ListedSkillTurnState : TurnState
    {
        protected ListedSkillTurnState(string name, string description) : base(name, description)
        {
            IsConditional = true;
        }

        protected abstract void SetInvoked(RoutingVisitor visitor, List<ISkill> skills);
        protected abstract List<ISkill> GetInvoked(RoutingVisitor visitor);
        /// <summary>
        /// False by default, so a pass yields an empty list. 5F, 6B and 7A override it to run on a
        /// pass too.
        /// </summary>
        protected virtual bool RunsOnPass { get { return false; } }

        protected virtual List<ISkill> Candidates(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return GetInvokableSkills(visitor, mVisitor);
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // The list is stored even when the check then returns false, so the visitor never
            // keeps a list from an earlier check.
            var skills = (!RunsOnPass && mVisitor.IsPassTraverse) ? new List<ISkill>() : Candidates(visitor, mVisitor);
            SetInvoked(visitor, skills);
            // The own side's HP, calculated with all damage counted, must also be above zero. At 0
            // HP the stored skills do not fire.
            return skills.Count > 0 && mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Fires the list stored by the last check, so that check must come first on the same
            // visitor.
            InvokeAll(GetInvoked(visitor), visitor, mVisitor, stateMachine);
        }
    }

    /// <summary>5F : 特殊ダメージ（スキル攻撃）</summary>
    class TurnState_5F : ListedSkillTurnState
    {
        public TurnState_5F() : base("5F", "スキル攻撃") { }
        protected override bool RunsOnPass { get { return true; } }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_5F = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_5F; }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            base.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
            // The snapshot is taken only after the base has fired every skill in the list.
            mVisitor.SnapshootDMG(DmgType.SKILL_DMG);
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_5F()); }
    }

    /// <summary>5G : 付与スキル</summary>
    class TurnState_5G : TurnState
    {
        public TurnState_5G() : base("5G", "付与スキル") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Same guard as 3I and 4H. The skills are looked up again in Exec rather than stored.
            return !mVisitor.IsPassTraverse && base.HasToBeExec(visitor, mVisitor);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(GetInvokableSkills(visitor, mVisitor), visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_5G()); }
    }

    /// <summary>5H : 召喚</summary>
    class TurnState_5H : ListedSkillTurnState
    {
        public TurnState_5H() : base("5H", "召喚") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_5H = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_5H; }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Makes the list non-null before any summon skill runs. A list left by an earlier step
            // is kept, not replaced.
            if (mVisitor.SummonInfos == null)
            {
                mVisitor.SummonInfos = new List<SummonInfo>();
            }
            base.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_5H()); }
    }

    /// <summary>5I : 呪い・継続スキル</summary>
    class TurnState_5I : ListedSkillTurnState
    {
        public TurnState_5I() : base("5I", "呪い") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_5I = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_5I; }
        public override TurnState Clone() { return CloneInternal(new TurnState_5I()); }
    }

    /// <summary>5J : 回復（攻撃時）</summary>
    class TurnState_5J : ListedSkillTurnState
    {
        public TurnState_5J() : base("5J", "回復（攻撃時）") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_5J = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_5J; }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // As in 5F, the snapshot is taken only after all the listed skills have run.
            base.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
            mVisitor.SnapshootDMG(DmgType.HEAL_BY_PREDATOR);
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_5J()); }
    }

    /// <summary>
    /// 6A : 吸収
    /// Drain skills take HP from the other side and give it to their own.
    /// </summary>
    class TurnState_6A : ListedSkillTurnState
    {
        public TurnState_6A() : base("6A", "吸収") { }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_6A = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_6A; }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Runs the stored list itself instead of calling base.Exec. A DRAIN skill runs twice,
            // first with DRAIN_DMG and then with DRAIN_HEAL, while any other skill runs once with
            // no context.
            visitor.Invoked_6A.ForEach(skill =>
            {
                if (skill.Type == SkillType.DRAIN)
                {
                    skill.Invoke(skill, mVisitor, SkillValueContext.DRAIN_DMG, stateMachine);
                    skill.Invoke(skill, mVisitor, SkillValueContext.DRAIN_HEAL, stateMachine);
                }
                else
                {
                    skill.Invoke(skill, mVisitor, stateMachine);
                }
                // Each skill is marked started and added to Invoked_AllSkills at most once, so a
                // skill already there is not listed twice.
                skill.IsStarted = true;
                if (!visitor.Invoked_AllSkills.Contains(skill))
                {
                    visitor.Invoked_AllSkills.Add(skill);
                }
            });
            // Both drain snapshots are taken after every skill in the list has run.
            mVisitor.SnapshootDMG(DmgType.DMG_BY_DRAIN);
            mVisitor.SnapshootDMG(DmgType.HEAL_BY_DRAIN);
        }
        public override TurnState Clone() { return CloneInternal(new TurnState_6A()); }
    }

    /// <summary>6B : 竜鱗</summary>
    class TurnState_6B : ListedSkillTurnState
    {
        public TurnState_6B() : base("6B", "竜鱗") { }
        protected override bool RunsOnPass { get { return true; } }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_6B = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_6B; }
        public override TurnState Clone() { return CloneInternal(new TurnState_6B()); }
    }

    /// <summary>7A : 時計爆弾の防御</summary>
    class TurnState_7A : ListedSkillTurnState
    {
        public TurnState_7A() : base("7A", "時計爆弾防御") { }
        protected override bool RunsOnPass { get { return true; } }
        protected override List<ISkill> Candidates(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Candidates exist only on a clock bomb traverse. On any other traverse the list is
            // empty and the check is false, even on a pass.
            return mVisitor.IsClockBombTraverse ? base.Candidates(visitor, mVisitor) : new List<ISkill>();
        }
        protected override void SetInvoked(RoutingVisitor visitor, List<ISkill> skills) { visitor.Invoked_7A = skills; }
        protected override List<ISkill> GetInvoked(RoutingVisitor visitor) { return visitor.Invoked_7A; }
        public override TurnState Clone() { return CloneInternal(new TurnState_7A()); }
    }
}
