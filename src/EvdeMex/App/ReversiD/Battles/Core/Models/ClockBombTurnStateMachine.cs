using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// The state machine of a clock bomb's own traversal: the states of a turn with only the
    /// skills the bomb sets off, kept apart from the battle's machine (OriginalTSM), where the
    /// skills it creates go.
    /// </summary>
    public class ClockBombTurnStateMachine : TurnStateMachine
    {
        public ClockBombTurnStateMachine(TurnStateMachine originalTSM) : base()
        {
            OriginalTSM = originalTSM;
            AllSkills = originalTSM == null ? new List<ISkill>() : originalTSM.AllSkills;
        }

        public TurnStateMachine OriginalTSM { get; private set; }
    }
}
