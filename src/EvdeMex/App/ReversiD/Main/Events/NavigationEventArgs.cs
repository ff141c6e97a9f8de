/*
 * Event data naming the Content a navigation refers to.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class NavigationEventArgs : EventArgs
    {

        public NavigationEventArgs(Content content)
        {
            this.Content = content;
        }

        public Content Content { get; protected set; }

    }
}
