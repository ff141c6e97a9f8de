/*
 * Queues a deadly-poison update for skills invoked in turn state 9C and returns an empty routine.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// 猛毒解消・切替演出
    /// </summary>
    public class TurnStatePresentation_9C : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                RoutingVisitor rVisitor,
                                                ModelVisitor mVisitor,
                                                Battles.Interfaces.IPresentationVisitor pVisitor,
                                                TurnStateMachine stateMachine)
        {
            // 反映は毒ダメージエフェクトの終了直前に行う
            pVisitor.AddPoisonTask(BattlePresentation.UpdateDeadlyPoison(rVisitor.Invoked_9C, mVisitor.TurnCount + 1));

            // The update is built with mVisitor.TurnCount + 1; for example, turn 4 passes 5. Only
            // the queued task does any work.
            return Routine2.Empty();
        }
    }
}
