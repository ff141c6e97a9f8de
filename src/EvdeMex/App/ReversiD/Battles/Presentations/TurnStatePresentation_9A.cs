/*
 * Builds the poison display for skills invoked in turn state 9A. During a clock-bomb traverse it
 * plays the display at once, with cell clock views. Otherwise it queues the display on pVisitor
 * and returns an empty routine.
 */
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_9A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(Battles.Core.Models.TurnState state,
                                                Battles.Core.Models.RoutingVisitor rVisitor,
                                                Battles.Core.Models.ModelVisitor mVisitor,
                                                Battles.Interfaces.IPresentationVisitor pVisitor,
                                                Battles.Core.Models.TurnStateMachine stateMachine)
        {
            // The display is built once here, before the branch, and is then either returned or
            // queued.
            var display = BattlePresentation.CreatePoisonSkillDisplay(
                mVisitor,
                SkillDisplayPresentation.CreateSkillDisplays(SkillDisplayType.SINGLE, rVisitor.Invoked_9A, mVisitor));

            // During a clock-bomb traverse, the display runs in parallel with a clock-view fire on
            // each invoked skill's cell.
            if (mVisitor.IsClockBombTraverse)
            {
                // クロックボム発動演出中の場合
                return Routine2.Parallel(display,
                    Routine2.Parallel(rVisitor.Invoked_9A.Select(
                        skill => Views.GameBoardView.Instance.GetCellByLocation(skill.Location).FireClockView())
                    )
                );
            }
            else
            {
                // その他のフェーズの毒発動は、フェーズ終了直前にまとめて演出を行う
                pVisitor.AddPoisonTask(display);
                // The queued display is played later through pVisitor, so nothing is returned for
                // this state.
                return Routine2.Empty();
            }
        }
    }
}
