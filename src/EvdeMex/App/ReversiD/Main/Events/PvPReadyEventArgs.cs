/*
 * Event data for PvP readiness; IsDisppear is always the negation of IsAppear.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class PvPReadyEventArgs : EventArgs
    {

        public PvPReadyEventArgs(Boolean isAppear)
        {
            IsAppear = isAppear;
        }

        public Boolean IsAppear { get; private set; }
        public Boolean IsDisppear { get { return !IsAppear; } }

    }
}
