/*
 * Chooses what to play for each step of the turn state machine. TurnStatePresentation maps a
 * state's name to a per-state handler and hands the call on. AbstractTurnStatePresentation gives
 * every handler a way to record the clock-bomb buffs invoked during the turn. It stores them in
 * PresentationVisitor, where the End handler later reads and clears them.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;
using Zenject;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public abstract class AbstractTurnStatePresentation : ITurnStatePresentation
	{
		public abstract IEnumerator Presentation(TurnState state,
			RoutingVisitor rVisitor, ModelVisitor mVisitor, 
			IPresentationVisitor pVisitor, TurnStateMachine stateMachine);

		/// <summary>
		/// The list goes into static storage on PresentationVisitor, so it is shared across all
		/// handlers rather than kept per instance.
		/// </summary>
		public virtual void SetInvokedClockBombBuff(List<ISkill>  invokedBuff)
		{
			PresentationVisitor.SetInvokedClockBombBuff(invokedBuff);
		}

	}

	public class TurnStatePresentation : AbstractTurnStatePresentation
	{
		/// <summary>
		/// Keys are turn state names. The map is a Json.NET property, so a deserialized instance
		/// gets its handlers from the JSON through the other constructor instead of from the fixed
		/// table.
		/// </summary>
		[JsonProperty] private Dictionary<string, ITurnStatePresentation> _presentations;

		/// <summary>
		/// The constructor used by injection fills the map with one fresh handler per known state
		/// name. A state that should be animated needs an entry here.
		/// </summary>
		[Inject]
		public TurnStatePresentation()
		{
			_presentations = new Dictionary<string, ITurnStatePresentation>
			{
                { "START", new TurnStatePresentation_Start() },
				{ "END",   new TurnStatePresentation_End()  },
                { "2A",    new TurnStatePresentation_2A()   },
                { "2B",    new TurnStatePresentation_2B()   },
                { "2D",    new TurnStatePresentation_2D()   },
                { "2G",    new TurnStatePresentation_2G()   },
                { "2L",    new TurnStatePresentation_2L()   },
                { "2M",    new TurnStatePresentation_2M()   },
                { "2K",    new TurnStatePresentation_2K()   },
                { "3A",    new TurnStatePresentation_3A()   },
                { "3D",    new TurnStatePresentation_3D()   },
                { "3H",    new TurnStatePresentation_3H()   },
                { "3I",    new TurnStatePresentation_3I()   },
                { "4A",    new TurnStatePresentation_4A()   },
                { "4B",    new TurnStatePresentation_4B()   },
                { "4C",    new TurnStatePresentation_4C()   },
                { "4D",    new TurnStatePresentation_4D()   },
                { "4E",    new TurnStatePresentation_4E()   },
                { "4F",    new TurnStatePresentation_4F()   },
                { "4G",    new TurnStatePresentation_4G()   },
                { "4H",    new TurnStatePresentation_4H()   },
                { "4J",    new TurnStatePresentation_4J()   },
                { "5A",    new TurnStatePresentation_5A()   },
                { "5B",    new TurnStatePresentation_5B()   },
                { "5C",    new TurnStatePresentation_5C()   },
                { "5D",    new TurnStatePresentation_5D()   },
                { "5F",    new TurnStatePresentation_5F()   },
                { "5H",    new TurnStatePresentation_5H()   },
                { "5I",    new TurnStatePresentation_5I()   },
                { "5J",    new TurnStatePresentation_5J()   },
                { "6B",    new TurnStatePresentation_6B()   },
                { "7A",    new TurnStatePresentation_7A()   },
                { "7D",    new TurnStatePresentation_7D()   },
                { "7E",    new TurnStatePresentation_7E()   },
                { "8F",    new TurnStatePresentation_8F()   },
                { "9A",    new TurnStatePresentation_9A()   },
                { "9B",    new TurnStatePresentation_9B()   },
                { "9C",    new TurnStatePresentation_9C()   },
                { "9D",    new TurnStatePresentation_9D()   },
                { "10A",   new TurnStatePresentation_10A()  },
                { "10B",   new TurnStatePresentation_10B()  },
                { "10D",   new TurnStatePresentation_10D()  }
			};
		}

		[JsonConstructor]
		public TurnStatePresentation(Dictionary<string, ITurnStatePresentation> presentations)
		{
			_presentations = presentations;
		}

		/// <summary>
		/// A missing state machine, or a state name with no entry, gives an empty routine instead
		/// of an error, so those states play nothing.
		/// </summary>
		public override IEnumerator Presentation(TurnState state,
			RoutingVisitor rVisitor, ModelVisitor mVisitor, 
			IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
		{
			if (stateMachine == null)
			{
				return Routine2.Empty();
			}

			var turnStateName = state.Name;
			if (!_presentations.ContainsKey(turnStateName))
			{
				return Routine2.Empty();
			}

			var presentation = _presentations[turnStateName];
			return presentation.Presentation(state, rVisitor, mVisitor, pVisitor, stateMachine);
		}
	}
}
