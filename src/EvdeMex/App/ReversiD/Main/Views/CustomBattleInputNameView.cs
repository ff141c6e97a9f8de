/*
 * Name entry field for a custom battle. Every string set on the field has all whitespace removed
 * before it reaches the base input view. A name is accepted only when its length is within the
 * inclusive 1 to 10 range and the base view's own check also passes.
 */
using EvdeMex.App.ReversiD.Views;
using System.Text.RegularExpressions;
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattleInputNameView : InputTextView
    {
        public const int VALID_MAX_COUNT = 10;
        public const int VALID_MIN_COUNT = 1;

        public CustomBattleInputNameView(MovieClip asset) : base(asset, false, 56, VALID_MAX_COUNT)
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
            // check runs only after both length tests succeed.
            return Text.Length <= VALID_MAX_COUNT && Text.Length >= VALID_MIN_COUNT && base.Validate();
        }

        protected override void SetTextField(string text)
        {
            // The pattern \s matches spaces, tabs and line breaks anywhere in the string, so "ab
            // c\n" becomes "abc".
            var replacedStr = Regex.Replace(text, @"\s", string.Empty);
            base.SetTextField(replacedStr);
        }
    }
}
