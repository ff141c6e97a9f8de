using System;

namespace EvdeMex.App.ReversiD.PvPs
{
    /// <summary>
    /// The local side of a PvP match against an NPC: there is no play server to keep alive, so
    /// it only keeps whether the app is in the background and since when.
    /// </summary>
    public class PvNPCConnection
    {
        public bool IsSuspended { get; private set; }

        /// <summary>
        /// When the app last went to the background (UTC), or null while it is in front.
        /// </summary>
        public DateTime? SuspendedAt { get; private set; }

        public void Suspend(bool onBackground, PvP pvp)
        {
            IsSuspended = onBackground;
            SuspendedAt = onBackground ? DateTime.UtcNow : (DateTime?)null;
        }
    }
}
