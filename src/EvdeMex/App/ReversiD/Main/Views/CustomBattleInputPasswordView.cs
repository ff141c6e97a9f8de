/*
 * Password entry field for a custom battle. Every string set on the field is reduced to ASCII
 * letters and digits before it reaches the base input view. A password is accepted only when its
 * length is within the inclusive 1 to 10 range and the base view's check also passes.
 */
using EvdeMex.App.ReversiD.Views;
using System.Text.RegularExpressions;
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattleInputPasswordView : InputTextView
    {
        public const int VALID_MAX_COUNT = 10;
        public const int VALID_MIN_COUNT = 1;

        public CustomBattleInputPasswordView(MovieClip asset) : base(asset, false, 56, VALID_MAX_COUNT)
        {
            mInput_txt.x = 20;
            mInput_txt.y = 20;
        }

        protected override int GetTextFieldAlign()
        {
            return TextFieldAlign.LEFT;
        }

        protected override bool Validate()
        {
            // Both bounds are inclusive, so 1 and 10 characters pass while 0 or 11 fail. The base
            // check is reached only if both length tests succeed.
            return Text.Length <= VALID_MAX_COUNT && Text.Length >= VALID_MIN_COUNT && base.Validate();
        }

        protected override void SetTextField(string text)
        {
            // Every character outside A–Z, a–z and 0–9 is dropped, including spaces, symbols and
            // accented letters, so "ab-1 é" becomes "ab1".
            var replacedStr = Regex.Replace(text, @"[^a-zA-Z0-9]", string.Empty);
            base.SetTextField(replacedStr);
        }
    }
}
