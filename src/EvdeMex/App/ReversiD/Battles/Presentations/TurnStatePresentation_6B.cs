/*
 * Builds the turn-state 6B coroutine. It runs BattlePresentation.DragonScale for each invoked 6B
 * skill, all in one parallel block.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_6B : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state,
                                                RoutingVisitor rVisitor,
                                                ModelVisitor mVisitor,
                                                Battles.Interfaces.IPresentationVisitor pVisitor,
                                                TurnStateMachine stateMachine)
        {
            // An empty Invoked_6B list yields a parallel block over no routines.
            return Routine2.Parallel(rVisitor.Invoked_6B.Select(skill =>
            {
                return BattlePresentation.DragonScale(pVisitor, mVisitor, skill);
            }));
        }
    }
}
