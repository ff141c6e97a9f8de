/*
 * Event data for a first-play status change. The status constructor covers success, and the error
 * constructor leaves FirstPlayStatus at its default.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class ChangeFirstPlayStatusEventArgs : AppEventArgs
    {

        public ChangeFirstPlayStatusEventArgs(FirstPlayStatus status)
        {
            FirstPlayStatus = status;
        }

        public ChangeFirstPlayStatusEventArgs(APIError error) : base(error)
        {
        }

        public FirstPlayStatus FirstPlayStatus { get; private set; }

    }
}
