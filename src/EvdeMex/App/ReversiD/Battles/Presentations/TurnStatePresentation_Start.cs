/*
 * On a turn's start, it resets the skill-display presentation state and returns an empty routine,
 * so nothing is animated.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TurnStatePresentation_Start : AbstractTurnStatePresentation
	{
		public TurnStatePresentation_Start() : base()
		{
		}

		public override IEnumerator Presentation(TurnState state,
			RoutingVisitor rVisitor, ModelVisitor mVisitor, 
			IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			SkillDisplayPresentation.Initialize();

			return Routine2.Empty();
		}
	}
}
