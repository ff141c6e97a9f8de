/*
 * Starts the battle count-down as this turn state's presentation and does not wait for it.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System.Collections;
using UnityEngine;
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TurnStatePresentation_10B : AbstractTurnStatePresentation
	{
		public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			// Because this is an iterator body, it runs on the first MoveNext, not when
			// Presentation is called. The routine then ends at once and the count-down runs on its
			// own.
			BattlePresentation.CountDown(rVisitor, pVisitor);
			yield break;
		}
	}
}
