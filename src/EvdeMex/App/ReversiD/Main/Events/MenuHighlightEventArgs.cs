/*
 * Event data mapping each menu highlight target to its on or off state. No error is set, so
 * IsSucceedAPI is true.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class MenuHighlightEventArgs : AppEventArgs
    {

        public MenuHighlightEventArgs(Dictionary<MenuHighlightTarget, bool> updatedInfo)
        {
            UpdatedInfo = updatedInfo;
        }

        public Dictionary<MenuHighlightTarget, bool> UpdatedInfo { get; private set; }

    }
}
