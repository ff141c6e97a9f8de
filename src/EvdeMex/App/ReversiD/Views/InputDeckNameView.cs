/*
 * Single-line deck-name input with font size 57 and a limit of 10 characters, with the text field
 * moved to y 33. It is valid when the filtered text has 1 to 10 characters and passes the base
 * non-whitespace check.
 */
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// デッキ名入力用のテキスト
    /// 必ず有効なテキストを入力しなければならないのでバリデーションをもっています。
    /// </summary>
    public class InputDeckNameView : InputTextView
    {
        // ======================================================================================
        // コンスト

        // デッキ名の上限文字数
        public const int VALID_MAX_COUNT = 10;
        // デッキ名の下限文字数
        public const int VALID_MIN_COUNT = 1;

        public InputDeckNameView(MovieClip asset) : base(asset, false, 57, 10)
        {
            mInput_txt.y = 33;
        }

        /// <summary>
        /// デッキ名プロパティ
        /// </summary>
        public string DeckName
        {
            get { return mInput_txt.text; }
        }

        protected override bool Validate()
        {
            // Lengths are measured on the text after filtering. A name of three spaces passes the
            // length checks but fails base.Validate.
            return DeckName.Length <= VALID_MAX_COUNT
                && DeckName.Length >= VALID_MIN_COUNT
                && base.Validate();
        }

        protected override void SetTextField(string text)
        {
            base.SetTextField(text);
        }
    }
}
