/*
 * Plays the end-of-turn clean-up in order: it restores UI and lighting, refreshes keep/protection
 * and undead effects, then removes the status icons of the clock-bomb buffs recorded during the
 * turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TurnStatePresentation_End : AbstractTurnStatePresentation
	{
		public TurnStatePresentation_End() : base()
		{
		}

		public override IEnumerator Presentation(TurnState state,
			RoutingVisitor rVisitor, ModelVisitor mVisitor, 
			IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			return Routine2.Serial(
				BattlePresentation.RevertUIAndLight(pVisitor),
				Routine2.Lazy(BattlePresentation.RefreshKeepProtectionEffects),
				Routine2.Lazy(BattlePresentation.RefreshUndeadEffects),
				StatusIconPresentation.RemoveStatusIcons(PresentationVisitor.GetInvokedClockBomBuff_ThenForget())
			);
		}
	}
}
