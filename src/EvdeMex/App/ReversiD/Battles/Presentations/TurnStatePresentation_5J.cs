/*
 * Builds the heal display for skills invoked in turn state 5J. It turns them into skill displays
 * and passes them to BattlePresentation.CreateHealSkillDisplay.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// スキル発動時回復表示
    /// </summary>
    public class TurnStatePresentation_5J : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                 RoutingVisitor rVisitor,
                                                 ModelVisitor mVisitor,
                                                 Battles.Interfaces.IPresentationVisitor pVisitor,
                                                 TurnStateMachine stateMachine)
        {
            // A new TimeKeeper is made on each call, so timing is not shared with any other
            // state's heal display.
            var timeKeeper = new TimeKeeper();
            // The last argument is fixed to true here; 8F passes true only for its first group or
            // during a clock-bomb traverse.
            return BattlePresentation.CreateHealSkillDisplay(
                mVisitor,
                SkillDisplayPresentation.CreateSkillDisplays(rVisitor.Invoked_5J, mVisitor),
                timeKeeper,
                true
            );
        }
    }
}
