/*
 * Builds the turn-state 5H coroutine in two steps: summon presentations first, then clock-bomb
 * summon effects. The summon step is built only when mVisitor.SummonInfos holds entries. It waits
 * for piece counter effects, raises pVisitor.IsSummoning, plays one parallel block per summoner
 * skill and waits on the shared counter before lowering the flag. The clock-bomb step applies only
 * when pVisitor is a ClockBombPresentationVisitor. It covers invoked 5H skills that none of the
 * summon infos name. ShowSummonerSkillName adds a short skill-name overlay for skills that keep.
 */
using EvdeMex.App.ReversiD.Battles.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class TurnStatePresentation_5H : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(Battles.Core.Models.TurnState state, Battles.Core.Models.RoutingVisitor rVisitor, Battles.Core.Models.ModelVisitor mVisitor, Battles.Interfaces.IPresentationVisitor pVisitor, Battles.Core.Models.TurnStateMachine stateMachine)
        {
            // Every SummonPresentation call below receives this one counter, so the later
            // WaitSummonPresentation step can cover all of them; a new counter is made on each
            // Presentation call.
            var presentationCount = new SummonPresentationCount();
            return Routine2.Serial(
                mVisitor.SummonInfos != null && mVisitor.SummonInfos.Count > 0 ? Routine2.Serial(
                    pVisitor.WaitPieceCounterEffects(),
                    Routine2.Func(() =>
                    {
                        pVisitor.IsSummoning = true;
                    }),
                    Routine2.Serial(mVisitor.SummonInfos
                        .GroupBy(info => info.SummonerSkill)
                        .Select(group =>
                        {
                            // Summon infos are grouped by their summoning skill, so one skill that
                            // summons into several cells yields one parallel block.
                            var skill = group.Key;
                            var isKeep = skill.IsKeep;
                            // True when the group holds two or more infos. For example, three
                            // infos from one skill pass true to each of the three
                            // SummonPresentation calls.
                            var isMultiple = group.Count() > 1;
                            // A skill that keeps also flashes its status icon and shows its name,
                            // in parallel with its summons; any other skill adds only an empty
                            // routine.
                            return Routine2.Parallel(
                                Routine2.Parallel(group.Select(info => SummonPresentation.Presentation(info, mVisitor, isMultiple, presentationCount))),
                                isKeep ? Routine2.Parallel(
                                    StatusIconPresentation.FlashStatusIcon(skill, mVisitor.IsPlayersTurn),
                                    ShowSummonerSkillName(skill, mVisitor)
                                    ) : Routine2.Empty()
                            );
                        }).Cast<IEnumerator>()
                    ),
                    presentationCount.WaitSummonPresentation(),
                    Routine2.Func(() =>
                    {
                        // The flag is cleared only after WaitSummonPresentation, so it stays set
                        // for the whole summon step.
                        pVisitor.IsSummoning = false;
                    })
                ) : Routine2.Empty(),
                pVisitor is ClockBombPresentationVisitor ? Routine2.Parallel(
                    rVisitor.Invoked_5H.Select(skill =>
                    {
                        // A skill is matched by UqId against every summon info's summoner; matched
                        // skills get an empty routine. When SummonInfos is null, every invoked 5H
                        // skill gets the clock-bomb summon effect.
                        return mVisitor.SummonInfos != null && mVisitor.SummonInfos.Any(info => info.SummonerSkill.UqId == skill.UqId)
                            ? Routine2.Empty() : SummonPresentation.ClockBombSummonEffect(skill.Location, mVisitor, skill);
                    })
                ) : Routine2.Empty()
            );
        }

        /// <summary>
        /// Returns an empty routine when the skill is the same reference as mVisitor.PlacedSkill,
        /// or when the created display is not a SkillDisplay; otherwise it adds the display to the
        /// overlay layer and returns its show sequence.
        /// </summary>
        private static Routine2 ShowSummonerSkillName(ISkill skill, Battles.Core.Models.ModelVisitor mVisitor)
        {
            if (mVisitor.PlacedSkill == skill)
            {
                return Routine2.Empty();
            }

            // The as-cast yields null when CreateSkillDisplay returns anything other than a
            // SkillDisplay, and the null check below then skips the overlay.
            var uniSwfObj = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
            if (uniSwfObj == null)
            {
                return Routine2.Empty();
            }

            // The display is added to the overlay before its routine is built, so it is on the
            // display list before Show runs.
            UniSWFUtils.AddToDisplayList(uniSwfObj, true, Layer.OVERLAY);
            // Steps run as show, a 0.1-second wait, hide, then Destroy as the last step, so the
            // object is removed only after it has been hidden.
            return Routine2.Parallel(Routine2.Serial(
                uniSwfObj.Show(),
                Routine2.Wait(0.1f),
                uniSwfObj.Hide(),
                Routine2.Func(uniSwfObj.Destroy)
            ));
        }
    }
}
