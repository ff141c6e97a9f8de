/*
 * Queues the poison aura presentation for skills invoked in turn state 9B. The routine it returns
 * for this state is always empty.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Utils;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// 猛毒予報演出
    /// </summary>
    public class TurnStatePresentation_9B : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                 RoutingVisitor rVisitor,
                                                 ModelVisitor mVisitor,
                                                 Battles.Interfaces.IPresentationVisitor pVisitor,
                                                 TurnStateMachine stateMachine)
        {
            // The list is handed to PoisonAura as it is; it is not copied or filtered here.
            List<ISkill> aura = rVisitor.Invoked_9B;

            // 反映は毒ダメージエフェクトの終了直前に行う
            pVisitor.AddPoisonTask(BattlePresentation.PoisonAura(pVisitor, aura, mVisitor));

            // All of the work goes through the poison task queue, so the state machine gets
            // nothing to run here.
            return Routine2.Empty();
        }
    }
}
