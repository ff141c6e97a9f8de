using System.Text.RegularExpressions;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// ユーザーネーム入力用テキスト.
    /// 現状はユーザーネームで使用可能な文字列は制限していない.
    /// 下限文字数は1文字.
    /// 上限文字数は8文字.
    /// </summary>
    public class InputUsernameView : InputTextView
    {
        /// <summary>
        /// 上限文字数.
        /// </summary>
        public const int VALID_MAX_COUNT = 8;

        /// <summary>
        /// 下限文字数.
        /// </summary>
        public const int VALID_MIN_COUNT = 1;

        /// <summary>
        /// ユーザーネーム入力テキストを初期化.
        /// </summary>
        public InputUsernameView(MovieClip asset) : base(asset, false, 68, VALID_MAX_COUNT)
        {
        }

        /// <summary>
        /// ユーザーネームプロパティ.
        /// </summary>
        public string Username
        {
            get { return mInput_txt.text; }
        }

        /// <summary>
        /// ユーザーネームが下限以上上限以下かどうかで検証を行う.
        /// </summary>
        /// <returns>下限以上上限以下の場合はtrue, それ以外はfalseを返却します.</returns>
        protected override bool Validate()
        {
            // Valid for 1 to 8 characters after whitespace removal, matching the field's
            // 8-character cap.
            return Username.Length <= VALID_MAX_COUNT
                && Username.Length >= VALID_MIN_COUNT
                && base.Validate();
        }

        /// <summary>
        /// TextFieldをセットします.
        /// 空白文字を自動的に削除します.
        /// 半角スペースをサポートしていない挙動を防げます.
        /// </summary>
        /// <param name="text">TextField変更時のテキスト.</param>
        protected override void SetTextField(string text)
        {
            // Removes all whitespace, including full-width spaces, before the base filter runs.
            string textWithoutSpace = Regex.Replace(text, @"\s", string.Empty);
            base.SetTextField(textWithoutSpace);
        }
    }
}
