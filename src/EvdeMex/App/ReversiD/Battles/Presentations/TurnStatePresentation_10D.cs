/*
 * Plays the clock-count change stored on the model as this turn state's presentation.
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
	public class TurnStatePresentation_10D : AbstractTurnStatePresentation
	{
		public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			// There is no Lazy wrapper here, so ChangedClockCount is read when Presentation is
			// called. Later changes to it before playback are not picked up.
			return BattlePresentation.ChangeCount(rVisitor, mVisitor.ChangedClockCount, pVisitor);
		}
	}
}
