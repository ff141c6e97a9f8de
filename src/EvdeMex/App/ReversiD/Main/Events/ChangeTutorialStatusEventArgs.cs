/*
 * Event data for a tutorial status change. The error constructor leaves TutorialStatus null, so
 * check IsFailureAPI first.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class ChangeTutorialStatusEventArgs : AppEventArgs
    {

        public ChangeTutorialStatusEventArgs(String status)
        {
            TutorialStatus = status;
        }

        public ChangeTutorialStatusEventArgs(APIError error) : base(error)
        {
        }

        public String TutorialStatus { get; private set; }

    }
}
