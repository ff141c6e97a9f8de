/*
 * Builds the turn-state 7A coroutine. It runs BattlePresentation.ClockbombProtection for each
 * invoked 7A skill, all in one parallel block.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_7A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                 RoutingVisitor rVisitor,
                                                 ModelVisitor mVisitor,
                                                 Battles.Interfaces.IPresentationVisitor pVisitor,
                                                 TurnStateMachine stateMachine)
        {
            // Each skill gets its own routine, and all are passed together to one
            // Routine2.Parallel.
            return Routine2.Parallel(rVisitor.Invoked_7A.Select(skill =>
            {
                return BattlePresentation.ClockbombProtection(mVisitor, skill);
            }));
        }
    }
}
