/*
 * Event data carrying the TransitionStatus given when the event is created.
 */
using System;
using EvdeMex.App.ReversiD.Bridge;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class BattleStatusEventArgs : EventArgs
    {

        public BattleStatusEventArgs(TransitionStatus status)
        {
            Status = status;
        }

        public TransitionStatus Status { get; private set; }

    }
}
