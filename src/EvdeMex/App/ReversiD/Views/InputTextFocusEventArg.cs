/*
 * Says whether the input field gained (true) or lost (false) keyboard focus.
 */
namespace EvdeMex.App.ReversiD.Views
{
    public class InputTextFocusEventArg : System.EventArgs
    {
        public InputTextFocusEventArg(bool isFocus)
        {
            IsFocus = isFocus;
        }

        public bool IsFocus { get; private set; }
    }
}
