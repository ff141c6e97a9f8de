/*
 * Briefly shows a skill display for each invoked lifetime-clock skill of this phase, then shifts
 * curse effects. All displays run together, and the curse step starts only after every display has
 * finished.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TurnStatePresentation_9D : AbstractTurnStatePresentation
	{
		public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			// Keeps skills whose clock type is LIFETIME, except the skill placed this turn, which
			// gets no display here.
			return Routine2.Serial(new IEnumerator[]
			{
				Routine2.Parallel(rVisitor.Invoked_9D.Where((ISkill skill) => SkillUtils.GetClockSkillType(skill.SkillDef) == ClockViewType.LIFETIME).Where((ISkill skill) => mVisitor.PlacedSkill != skill).Select<ISkill, Routine2>(delegate(ISkill skill)
				{
					// If the created display is not a SkillDisplay, an empty routine is returned
					// and that skill adds nothing to the parallel set.
					SkillDisplay a = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
					if (a == null)
					{
						return Routine2.Empty();
					}
					// The display goes onto the overlay layer before Show. It is then shown, held
					// for 0.1 seconds, hidden and destroyed, in that order.
					UniSWFUtils.AddToDisplayList(a, true, Layer.OVERLAY);
					return Routine2.Parallel(new IEnumerator[]
					{
						Routine2.Serial(new IEnumerator[]
						{
							a.Show(),
							Routine2.Wait(0.1f),
							a.Hide(),
							Routine2.Func(a.Destroy)
						})
					});
				}).Cast<IEnumerator>()),
                CursePresentation.ShiftCurseEffect(mVisitor)
			}
			);
		}
	}
}
