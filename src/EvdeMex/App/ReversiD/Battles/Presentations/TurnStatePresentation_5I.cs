/*
 * Builds the turn-state 5I coroutine, a parallel set of short name overlays. It covers only
 * invoked 5I skills whose clock type is LIFETIME and that are not mVisitor.PlacedSkill.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_5I : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(Battles.Core.Models.TurnState state, Battles.Core.Models.RoutingVisitor rVisitor, Battles.Core.Models.ModelVisitor mVisitor, Battles.Interfaces.IPresentationVisitor pVisitor, Battles.Core.Models.TurnStateMachine stateMachine)
        {
            // Both filters must pass. A LIFETIME skill that is also the placed skill gets no
            // overlay, and neither does any skill with a different clock type.
            return Routine2.Parallel(rVisitor.Invoked_5I
                .Where(skill => SkillUtils.GetClockSkillType(skill.SkillDef) == ClockViewType.LIFETIME)
                .Where(skill => mVisitor.PlacedSkill != skill)
                .Select(skill =>
                {
                    // When the created display is not a SkillDisplay, the cast gives null and that
                    // skill contributes an empty routine.
                    var uniSwfObj = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
                    if (uniSwfObj == null)
                    {
                        return Routine2.Empty();
                    }

                    // Each overlay is added here, then shown for 0.1 seconds, hidden and destroyed
                    // in that order.
                    UniSWFUtils.AddToDisplayList(uniSwfObj, true, Layer.OVERLAY);
                    return Routine2.Parallel(Routine2.Serial(
                        uniSwfObj.Show(),
                        Routine2.Wait(0.1f),
                        uniSwfObj.Hide(),
                        Routine2.Func(uniSwfObj.Destroy)
                    ));
                }).Cast<IEnumerator>());
        }
    }
}
