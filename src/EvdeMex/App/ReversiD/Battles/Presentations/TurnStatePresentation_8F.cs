/*
 * Builds the turn-state 8F coroutine, heal displays for invoked 8F skills split by IsKeep. During
 * a clock-bomb traverse, the clock view of each skill's cell fires in parallel with them.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_8F : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(Battles.Core.Models.TurnState state, Battles.Core.Models.RoutingVisitor rVisitor, Battles.Core.Models.ModelVisitor mVisitor, Battles.Interfaces.IPresentationVisitor pVisitor, Battles.Core.Models.TurnStateMachine stateMachine)
        {
            // Outside a clock-bomb traverse this is an empty routine. Inside one, each invoked
            // skill's cell at skill.Location fires its clock view.
            var cbHit = mVisitor.IsClockBombTraverse ? Routine2.Parallel(
                rVisitor.Invoked_8F.Select(skill => GameBoardView.Instance.GetCellByLocation(skill.Location).FireClockView())) : Routine2.Empty();
            // One TimeKeeper is shared by both IsKeep groups' heal displays.
            var timeKeeper = new TimeKeeper();
            // GroupBy orders groups by first appearance and Reverse flips that order. If the first
            // skill has IsKeep false, the order becomes [true, false]: the keep group, now index
            // 0, gets a true last argument, and the other group gets true only in a clock-bomb
            // traverse. A single group always gets true.
            return Routine2.Parallel(
                Routine2.Parallel(
                    rVisitor.Invoked_8F.GroupBy(skill => skill.IsKeep).Reverse()
                    .Select((skills, i) =>
                        BattlePresentation.CreateHealSkillDisplay(
                            mVisitor,
                            SkillDisplayPresentation.CreateSkillDisplays(skills.ToList(), mVisitor),
                            timeKeeper,
                            i == 0 || mVisitor.IsClockBombTraverse) as IEnumerator)
                 ),
                cbHit
            );
        }
    }
}
