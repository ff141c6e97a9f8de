/*
 * Passcode input that keeps only the characters CharUtils accepts as numbers or alphabet letters.
 * The result then goes through the base filtering.
 */
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
    public class InputPasscodeView : InputTextView
    {
        public InputPasscodeView(MovieClip asset, int fontSize = 68, int maxChars = 10)
            : base(asset, false, fontSize, maxChars)
        {
        }

        protected override void SetTextField(string text)
        {
            var newText = string.Empty;
            // Characters are tested one at a time; rejected ones are dropped, not replaced.
            foreach (char c in text)
            {
                if (Utils.CharUtils.IsNumber(c, true)
                    || Utils.CharUtils.IsAlphabet(c, false))
                {
                    newText += c;
                }
            }
            base.SetTextField(newText);
        }
    }
}
