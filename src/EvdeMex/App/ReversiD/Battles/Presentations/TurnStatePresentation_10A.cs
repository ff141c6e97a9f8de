/*
 * Plays this turn state's presentation by handing the board's registered cell modifications to
 * CellModifierPresentation.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TurnStatePresentation_10A : AbstractTurnStatePresentation
	{
		public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			// Lazy waits until the routine first runs before it reads mVisitor.CellModifyRegistroy
			// and Board. So model changes made after Presentation returns, but before playback,
			// are still shown.
			return Routine2.Lazy(() => CellModifierPresentation.Presentation(mVisitor.CellModifyRegistroy, mVisitor.Board));
		}
	}
}
