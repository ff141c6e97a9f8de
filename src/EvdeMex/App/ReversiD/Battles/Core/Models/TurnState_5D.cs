/*
 * Turn state 5D gathers and fires the defending side's reactive skills: region-wide protections,
 * counter traps, piece counters and piece counter traps. HasToBeExec filters candidates, mostly
 * from the region opposite the turn's region, and stores the survivors in the Invoked_5D lists on
 * the RoutingVisitor. Exec then invokes exactly those lists, so HasToBeExec must run first on the
 * same visitor. On a pass only protections are gathered and fired. On a clock bomb traverse the
 * state needs a non-empty 5F list, and only ByTotalDamaged skills qualify.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;

using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 5D : 防御・カウンター解除
    /// 全体防御、カウンターのスキルを発動する状態
    /// </summary>
    class TurnState_5D : TurnState
    {
        public TurnState_5D()
            : base(
                  "5D",
                  "全体防御（通常攻撃）、カウンター罠（通常攻撃）、駒カウンター（通常攻撃）、駒カウンター罠（通常攻撃）"
            )
        {
            IsConditional = true;
        }

        /// <summary>
        /// 実行条件
        /// </summary>
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // A null or empty 5F list returns false before any 5D list is assigned, so the
            // visitor's 5D lists keep whatever they held before.
            if (mVisitor.IsClockBombTraverse)
            {
                if (visitor.Invoked_5F == null || visitor.Invoked_5F.Count == 0)
                    return false;
            }

            // 守備側のスキル判定用
            var oppositeRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);

            // 全体防御
            visitor.Invoked_5D_Protections = GetSkill(oppositeRegion, SkillVerificationType.PR_S)
                        .Where(skill =>
                            skill.GetSkillCondition<FlippedSelf>() == null &&
                            skill.GetSkillCalcMethod<BySkillDamaged>() == null &&
                            skill.CanInvoke(mVisitor, visitor) &&
                            (!mVisitor.IsClockBombTraverse || skill.GetSkillCalcMethod<ByTotalDamaged>() != null)
                        )
                        .ToList();

            // パス行動の場合、全体防御スキルの発動判定のみ行う
            if (mVisitor.IsPassTraverse)
                return visitor.Invoked_5D_Protections.Count > 0;

            // カウンター罠
            visitor.Invoked_5D_CounterTraps = GetSkill(oppositeRegion, SkillVerificationType.CTR_T)
                        .Where(skill =>
                            skill.GetSkillCondition<FlippedSelf>() == null &&
                            skill.GetSkillCalcMethod<BySkillDamaged>() == null &&
                            skill.CanInvoke(mVisitor, visitor) &&
                            (!mVisitor.IsClockBombTraverse || skill.GetSkillCalcMethod<ByTotalDamaged>() != null)
                        )
                        .ToList();

            // 駒カウンター
            // カウンターの駒カウンターは駒カウンター罠のスキルを発動できない
            // 一時的に侵略者の領地のスキルのみ取得する方法を取る
            var invokingPC = InvokingSkills.Where(skill =>
            {
                // Only skills outside the region taking the turn are kept, and only if they carry
                // a FlippedSelf condition that passes its own check with the final argument false.
                if (skill.Region == mVisitor.TurnRegion)
                    return false;

                var cond = skill.GetSkillCondition<FlippedSelf>();

                return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false);

            }).ToList();

            // This is the candidate set before the full CanInvoke check, kept so the rejected ones
            // can be computed; for example, 3 candidates with 2 passing leaves 1 recorded as
            // failed.
            var pieceCounters = invokingPC
                .Where(skill => skill.SkillVerification(SkillVerificationType.CTR_S)
                                && skill.GetSkillCalcMethod<BySkillDamaged>() == null
                   )
                .ToList();

            // Candidates already passed the FlippedSelf condition check, and here they must also
            // pass the skill's full CanInvoke.
            visitor.Invoked_5D_PieceCounters =
                 pieceCounters.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();

            // 駒カウンター失敗分
            visitor.AddFailedPieceCounter(
                pieceCounters.Except(visitor.Invoked_5D_PieceCounters)
                    .ToList()
            );


            // 駒カウンター罠
            var pieceCountersT = invokingPC
                .Where(skill => skill.SkillVerification(SkillVerificationType.CTR_T)
                                && skill.GetSkillCalcMethod<BySkillDamaged>() == null
                   )
                .ToList();

            // Traps follow the same two-step filter as piece counters, drawn from the same
            // FlippedSelf candidates.
            visitor.Invoked_5D_PieceCounterTraps =
                pieceCountersT.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();

            // Both the plain piece counters and the piece counter traps are registered on the
            // visitor as piece counters.
            visitor.AddPieceCounter(visitor.Invoked_5D_PieceCounters);
            visitor.AddPieceCounter(visitor.Invoked_5D_PieceCounterTraps);

            // 駒カウンター失敗分
            visitor.AddFailedPieceCounter(
                pieceCountersT.Except(visitor.Invoked_5D_PieceCounterTraps)
                    .ToList()
            );

            // The state runs if any one of the four lists is non-empty.
            return visitor.Invoked_5D_Protections.Count > 0 ||
                   visitor.Invoked_5D_CounterTraps.Count > 0||
                   visitor.Invoked_5D_PieceCounters.Count > 0||
                   visitor.Invoked_5D_PieceCounterTraps.Count > 0;
        }

        /// <summary>
        /// Lists fire in a fixed order: protections, counter traps, piece counters, then piece
        /// counter traps, and a damage snapshot is taken at the end.
        /// </summary>
        internal override void Exec(
            RoutingVisitor visitor,
            ModelVisitor mVisitor,
            TurnStateMachine stateMachine,
            ITurnStatePresentation presentation,
            IPresentationVisitorFactory pFactory)
        {
            // 全体防御
            visitor.Invoked_5D_Protections.ForEach(skill =>
            {
                // Protections are invoked but never marked dead, unlike the counter skills below.
                skill.Invoke(skill, mVisitor, stateMachine);
            });

            // パス行動の場合、全体防御スキルの発動判定のみのため、以降処理は行わない
            if (mVisitor.IsPassTraverse)
                return;

            // 防御側のHPが0でしたらBREAK
            // - カウンターの特攻と暴走の邪神が相打ちしない
            if (mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.CALUCULATE_ALL) <= 0)
                return;

            // カウンター罠
            visitor.Invoked_5D_CounterTraps.ForEach(skill =>
            {
                // Each counter-type skill is marked IsDead right after it is invoked.
                skill.Invoke(skill, mVisitor, stateMachine);

                skill.IsDead = true;
            });

            // 駒カウンター
            visitor.Invoked_5D_PieceCounters.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });

            // 駒カウンター罠
            visitor.Invoked_5D_PieceCounterTraps.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });

            // スナップショット取る
            mVisitor.SnapshootDMG(DmgType.COUNTER_ATK);
        }

        /// <summary>
        /// The clone is built by handing a fresh TurnState_5D to the base CloneInternal.
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5D());
        }
    }
}
