 /*
  * Password input that keeps only ASCII letters and digits and accepts between 1 and 10
  * characters.
  */
 using pumpkin.display;
 using System.Text.RegularExpressions;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// パスワード入力欄用の View.
    /// </summary>
    public class InputPasswordView : InputTextView
    {
        /// <summary>
        /// バリデーション有効判定部分
        /// </summary>
        public const int VALID_MAX_COUNT = 10;
        public const int VALID_MIN_COUNT = 1;
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public InputPasswordView(MovieClip asset) : base(asset, false, 60, 10)
        {
            return;
        }

        /// <summary>
        /// Checks the field's current text length, so an empty text or more than 10 characters
        /// fails.
        /// </summary>
        protected override bool Validate() {
            return mInput_txt.text.Length >= VALID_MIN_COUNT && mInput_txt.text.Length <= VALID_MAX_COUNT;
        }

        /// <summary>
        /// 入力テキストの設定.
        /// </summary>
        /// <param name="text">テキスト文字列.</param>
        protected override void SetTextField(string text)
        {
           // Anything outside A–Z, a–z and 0–9 is dropped before the text reaches the base field,
           // e.g. "ab-1 2" becomes "ab12".
           var str = Regex.Replace(text, @"[^a-zA-Z0-9]", string.Empty);
           base.SetTextField(str);
        }
    }
}
