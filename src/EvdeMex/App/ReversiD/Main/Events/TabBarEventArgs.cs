/*
 * Event data for a tab switch, holding both the previous and the current tab.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class TabBarEventArgs : EventArgs
    {

        public TabBarEventArgs(TabContent prev, TabContent current)
        {
            PreviousTab = prev;
            CurrentTab = current;
        }

        public TabContent CurrentTab { get; protected set; }

        public TabContent PreviousTab { get; protected set; }


    }

}
