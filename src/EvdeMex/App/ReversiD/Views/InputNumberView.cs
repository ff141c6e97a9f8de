/*
 * Numeric input that opens a number-pad keyboard and uses the gothic font. Non-digits are removed
 * before the base filter runs, and Number reads and writes the value as an int.
 */
using System.Text.RegularExpressions;

using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
    public class InputNumberView : InputTextView
    {
        public InputNumberView(MovieClip asset, int fontSize = 68, int maxChars = 10)
            : base(asset, false, fontSize, maxChars)
        {
            mKeyboardType = UnityEngine.TouchScreenKeyboardType.NumberPad;

            // The format is read, changed and assigned back, so the new font takes effect.
            var format = mInput_txt.textFormat;
            format.font = Common.Views.ReversidText.FONT_GOTHIC;
            mInput_txt.textFormat = format;

            mInput_txt.y = 13;
        }

        public int Number
        {
            // int.Parse throws when Text is empty or outside int range, so check Valid before
            // reading.
            get { return int.Parse(Text); }
            // Goes through the Text setter, so the value passes the digit filter and raises the
            // change event.
            set { Text = value + string.Empty; }
        }

        /// <summary>
        /// Replaces the base non-whitespace check; any non-empty digit string within int range is accepted.
        /// </summary>
        protected override bool Validate()
        {
            int number;
            return Text.Length > 0 && int.TryParse(Text, out number);
        }

        protected override void SetTextField(string text)
        {
            // Removes every non-digit; for example, "12-3a4" becomes "1234".
            var numberText = Regex.Replace(text, @"[^\d]", string.Empty);
            base.SetTextField(numberText);
        }
    }
}
