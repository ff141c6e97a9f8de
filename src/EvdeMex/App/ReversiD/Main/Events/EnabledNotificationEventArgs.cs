/*
 * Event data reporting whether notifications ended up enabled, together with an error message
 * string.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class EnabledNotificationEventArgs : EventArgs
    {

        public EnabledNotificationEventArgs(Boolean enabled, String errorMessage)
        {
            Enabled = enabled;
            ErrorMessage = errorMessage;
        }

        public Boolean Enabled { get; private set; }
        public String ErrorMessage { get; private set; }

    }
}
