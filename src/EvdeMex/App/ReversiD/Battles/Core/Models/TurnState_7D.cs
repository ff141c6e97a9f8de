/*
 * Works out the defensive and counter skills of the side opposite the turn region. HasToBeExec
 * sorts PR_S, CTR_S and CTR_T skills into five groups, depending on whether each has a FlippedSelf
 * condition and a BySkillDamaged calc method. It stores the usable groups on the RoutingVisitor
 * and records failed candidates there too. Exec reads those same visitor lists, so it depends on
 * HasToBeExec having run on that visitor. Protections fire first, then counters if the enemy still
 * has HP, and counter damage is snapshotted last.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    internal class TurnState_7D : TurnState
    {
        public TurnState_7D()
            : base("7D", "駒防御、全体防御、駒カウンター、駒カウンター罠、カウンター罠（特殊ダメージ）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Every group below draws from this inverted region rather than from
            // mVisitor.TurnRegion itself.
            var region = BattleUtils.InvertRegion(mVisitor.TurnRegion);

            // 切る駒による駒防御
            var pieceProtectionCandidates = GetSkill(region, SkillVerificationType.PR_S)
                .Where(
                    skill =>
                    {
                        var cond = Skill.GetSkillCondition<FlippedSelf>(skill);
                        var cal = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                        // A piece protection needs three things: a FlippedSelf condition, that
                        // condition's own CanInvoke passing, and a BySkillDamaged calc method; the
                        // skill's own CanInvoke is tested separately below.
                        return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false) && cal != null;
                    }).ToList();

            // Keeping candidates apart from usable skills lets the remainder be recorded as
            // failed; Except also yields each remaining skill only once.
            var pieceProtections = pieceProtectionCandidates.Where(
                skill => skill.CanInvoke(mVisitor, visitor)).ToList();

            visitor.Invoked_7D_PieceProtections = pieceProtections;
            // Failed piece protections are stored on the visitor, and TurnState_7E later calls
            // RemoveFailedPieceProtections on it.
            visitor.AddFailedPieceProtection(pieceProtectionCandidates.Except(pieceProtections).ToList());

            // HummingBirdによる全体防御
            var protectionCandidates = GetSkill(region, SkillVerificationType.PR_S).Where(
                skill =>
                {
                    var cond = Skill.GetSkillCondition<FlippedSelf>(skill);
                    var cal = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                    // Whole-field protections are the other PR_S group: no FlippedSelf condition,
                    // a BySkillDamaged calc and CanInvoke passing; with no candidate split,
                    // nothing here is recorded as failed.
                    return cond == null && cal != null && skill.CanInvoke(mVisitor, visitor);
                }).ToList();

            visitor.Invoked_7D_Protections = protectionCandidates;

            // 切る駒によるカウンター攻撃
            var deepCandidates = GetSkill(region, SkillVerificationType.CTR_S);
            // Both queries run once; the trap list feeds both piece-counter traps and plain
            // counter traps.
            var trapCandidates = GetSkill(region, SkillVerificationType.CTR_T);

            var pieceCounterCandidates = deepCandidates.Where(
                skill =>
                {
                    if (skill.Region == mVisitor.TurnRegion) return false;

                    var cond = Skill.GetSkillCondition<FlippedSelf>(skill);
                    var cal = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                    return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false) && cal != null;
                }).ToList();

            var pieceCounters = pieceCounterCandidates.Where(
                skill => skill.CanInvoke(mVisitor, visitor)).ToList();

            visitor.Invoked_7D_PieceCounters = pieceCounters;
            visitor.AddFailedPieceCounter(pieceCounterCandidates.Except(pieceCounters).ToList());

            // 切る駒によるカウンター攻撃罠
            var pieceCounterTrapCandidates = trapCandidates.Where(
                skill =>
                {
                    var cal = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);
                    var cond = Skill.GetSkillCondition<FlippedSelf>(skill);

                    // Same filter as for piece counters, but without the turn-region guard.
                    return cal != null && cond != null && cond.CanInvoke(skill, mVisitor, visitor, false);
                }).ToList();

            var pieceCounterTraps = pieceCounterTrapCandidates.Where(
                skill => skill.CanInvoke(mVisitor, visitor)).ToList();

            visitor.Invoked_7D_PieceCounterTraps = pieceCounterTraps;
            // Successful piece counters and piece-counter traps share one counter list, and failed
            // traps join the failed piece counters, so 7E's RemoveFailedPieceCounters covers both
            // kinds.
            visitor.AddPieceCounter(visitor.Invoked_7D_PieceCounters);
            visitor.AddPieceCounter(visitor.Invoked_7D_PieceCounterTraps);
            visitor.AddFailedPieceCounter(pieceCounterTrapCandidates.Except(pieceCounterTraps).ToList());

            // カウンター攻撃トラップ
            visitor.Invoked_7D_CounterTraps = trapCandidates.Where(
                skill =>
                {
                    // Plain counter traps are CTR_T skills without a FlippedSelf condition; no
                    // calc method is checked and failures are not recorded.
                    return Skill.GetSkillCondition<FlippedSelf>(skill) == null && skill.CanInvoke(mVisitor, visitor);
                }).ToList();


            // All five lists are assigned before the base check, so they are set even when this
            // returns false; if the base check passes, one usable skill in any group is enough to
            // return true.
            if (base.HasToBeExec(visitor, mVisitor))
            {
                return visitor.Invoked_7D_PieceProtections != null && visitor.Invoked_7D_PieceProtections.Count > 0 ||
                       visitor.Invoked_7D_Protections != null && visitor.Invoked_7D_Protections.Count > 0 ||
                       visitor.Invoked_7D_PieceCounters.Count > 0 ||
                       visitor.Invoked_7D_PieceCounterTraps.Count > 0 || visitor.Invoked_7D_CounterTraps.Count > 0;
            }

            return false;
        }

        internal override void Exec(
            RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // 切る駒による駒防御 -> 倒される
            if (visitor.Invoked_7D_PieceProtections != null)
            {
                visitor.Invoked_7D_PieceProtections.ForEach(skill =>
                    {
                        // スキル発動
                        skill.Invoke(skill, mVisitor, stateMachine);

                        skill.IsDead = true;
                    });
            }


            // HummingBirdによる全体防御
            visitor.Invoked_7D_Protections?.ForEach(skill =>
                {
                    skill.Invoke(skill, mVisitor, stateMachine);
                });

            // If the enemy HP in the AFTER_SKILL_COUNTER context is zero or below, no counter
            // fires, no counter damage is snapshotted, and a frozen COUNTER_ATK stays frozen.
            if (mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_SKILL_COUNTER) <= 0)
            {
                return;
            }

            // Counter-attack damage is unfrozen before any counter skill is invoked.
            if (mVisitor.DmgRegistry.IsFreezed(DmgType.COUNTER_ATK))
            {
                mVisitor.DmgRegistry.UnFreeze(DmgType.COUNTER_ATK);
            }

            // 切る駒によるカウンター攻撃 -> 倒される
            visitor.Invoked_7D_PieceCounters.ForEach(skill =>
                {
                    // スキル発動
                    skill.Invoke(skill, mVisitor, stateMachine);

                    skill.IsDead = true;
                });

            // 切る駒によるカウンター攻撃トラップ -> 倒される
            visitor.Invoked_7D_PieceCounterTraps.ForEach(skill =>
                {
                    // スキル発動
                    skill.Invoke(skill, mVisitor, stateMachine);

                    skill.IsDead = true;
                });

            // カウンター攻撃トラップ
            visitor.Invoked_7D_CounterTraps.ForEach(skill =>
                {
                    // スキル発動
                    skill.Invoke(skill, mVisitor, stateMachine);

                    skill.IsDead = true;
                });

            // The snapshots are taken only after all three counter groups have fired.
            mVisitor.SnapshootDMG(DmgType.COUNTER_SKILL);
            mVisitor.SnapshootDMG(DmgType.COUNTER_ATK);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_7D());
        }
    }
}
