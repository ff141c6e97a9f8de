/*
 * Handles turn state 7D, counters and protections. It may request a skill counter presentation and
 * calls the piece-counter and counter-trap presentations right away, while Presentation is still
 * running. Only piece-protection and protection presentations come back in the returned parallel
 * routine. The three counter lists are read without null checks, while the two protection lists
 * are checked for null.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_7D : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                 RoutingVisitor rVisitor,
                                                 ModelVisitor mVisitor,
                                                 Battles.Interfaces.IPresentationVisitor pVisitor,
                                                 TurnStateMachine stateMachine)
        {
            // 物理反射・魔法 反射報酬
            if (rVisitor.Invoked_7D_PieceCounters.Count > 0 || rVisitor.Invoked_7D_PieceCounterTraps.Count > 0 || rVisitor.Invoked_7D_CounterTraps.Count > 0)
            {
                // 反射が発動する場合、ダメージ計算前の報酬実行において、相手にダメージ計算レイヤーが後付けされた状態となっているため
                // それを利用し、反射実行前であるが、バトル画面の反射ダメージが表示される。
                if (mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_SKILL_COUNTER) > 0 && mVisitor.DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION) > 0)
                {
                    // Requested only when enemy HP under AFTER_SKILL_COUNTER is above zero and the
                    // SKILL_DMG_WITH_PROTECTION damage is above zero.
                    pVisitor.SetReqCounterPresentation(ProtectionType.SKILL);
                }
            }

            // These calls run when Presentation is called, not when the returned routine runs, and
            // their return values are not used.
            rVisitor.Invoked_7D_PieceCounters.ForEach((skill) =>
            {
                BattlePresentation.PieceCounter(pVisitor, mVisitor, rVisitor, skill, ProtectionType.SKILL);
            });

            rVisitor.Invoked_7D_PieceCounterTraps.ForEach((skill) =>
            {
                BattlePresentation.PieceCounter(pVisitor, mVisitor, rVisitor, skill, ProtectionType.SKILL);
            });

            rVisitor.Invoked_7D_CounterTraps.ForEach((skill) =>
            {
                // A counter trap is shown as ITEM protection when the skill has a
                // ByPhysicalDamaged method, and as SKILL protection otherwise.
                BattlePresentation.CounterTrap(pVisitor, mVisitor, skill, skill.GetMethod<ByPhysicalDamaged>() != null ? ProtectionType.ITEM : ProtectionType.SKILL);
            });

            // 駒保護・盤面保護表示処理生成
            return Routine2.Parallel(
                rVisitor.Invoked_7D_PieceProtections != null ? Routine2.Parallel(
                    rVisitor.Invoked_7D_PieceProtections.Select(skill => BattlePresentation.PieceProtection(pVisitor, mVisitor, skill))) : Routine2.Empty(),
                rVisitor.Invoked_7D_Protections != null ? Routine2.Parallel(
                    rVisitor.Invoked_7D_Protections.Select(skill => BattlePresentation.Protection(pVisitor, mVisitor, skill))) : Routine2.Empty()
            );
        }
    }
}
