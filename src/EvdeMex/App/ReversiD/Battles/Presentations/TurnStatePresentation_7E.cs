/*
 * Builds the turn-state 7E coroutine. It plays the ATK-based damage to the opponent and removes
 * the icons of failed piece counters. Both are skipped during a pass traverse or under a
 * clock-bomb presentation visitor.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_7E : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                 RoutingVisitor rVisitor,
                                                 ModelVisitor mVisitor,
                                                 Battles.Interfaces.IPresentationVisitor pVisitor,
                                                 TurnStateMachine stateMachine)
        {
            // Either condition returns an empty routine. Otherwise the lambda is not called here,
            // so OpponentDMGByATK and RemoveStatusIcons run only when Lazy calls it.
            return (mVisitor.IsPassTraverse || pVisitor is ClockBombPresentationVisitor) ? Routine2.Empty() : Routine2.Lazy(() =>
            {
                // 対敵ATKDEF演出 & 駒カウンタ失敗アイコン演出
                return Routine2.Parallel(BattlePresentation.OpponentDMGByATK(pVisitor, rVisitor, mVisitor),
                    StatusIconPresentation.RemoveStatusIcons(rVisitor.FailedPieceCounters));
            });
        }
    }
}
