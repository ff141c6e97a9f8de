/*
 * Carries the validity result and the field text at the moment DispatchChangeEvent raises a
 * change.
 */
namespace EvdeMex.App.ReversiD.Views
{
    public class InputTextChangeEventArg : System.EventArgs
    {
        public bool IsValidate;
        public string Text;

        public InputTextChangeEventArg(bool isValidate, string text)
        {
            IsValidate = isValidate;
            Text = text;
        }
    }
}
