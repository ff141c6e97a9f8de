/*
 * Plays one turn state's presentation as a coroutine, using the three visitors and the state
 * machine. It also takes the clock bomb buff skills that were invoked.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface ITurnStatePresentation
	{
		IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine);
		void SetInvokedClockBombBuff (List<ISkill> invokedBuff);
	}
}
