/*
 * User-ID input holding 12 digits, shown in groups of four separated by DELIMITER. SetTextField
 * reformats any incoming text into that grouped form, Id strips it back to digits, and the
 * number-pad keyboard is given the digits only. The ID is valid when it has exactly 12 digits and
 * passes the base check.
 */
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
    public class InputUserIdView : InputTextView
    {
        // ======================================================================================
        // コンスト

        // ユーザーに見せるIDには繰り返し入力に耐えられるように区切り文字を入れる
        public const string DELIMITER = "  ";
        public const int VALID_USER_ID_COUNT = 12;

        public InputUserIdView(MovieClip asset)
            : base(asset, false, 65, VALID_USER_ID_COUNT)
        {
            // Raises the base limit of 12 to 12 + 2 × 2 = 16, so two delimiters fit.
            mInput_txt.maxChars = VALID_USER_ID_COUNT + DELIMITER.Length * 2;
            mKeyboardType = UnityEngine.TouchScreenKeyboardType.NumberPad;
        }

        public static string ConvertId(string idWithDelimiter)
        {
            var id = string.Empty;
            foreach (char c in idWithDelimiter)
            {
                // char.IsNumber also accepts non-ASCII numeric characters, such as full-width
                // digits, so these are kept too.
                if (char.IsNumber(c))
                {
                    id += c;
                }
            }
            return id;
        }

        public static string ConvertIdWithDelimiter(string id)
        {
            // 区切り文字は入力できないようにしているが、保存データが壊れた時などは区切り文字を消す
            var idNum = string.Empty;
            foreach (char c in id)
            {
                if (char.IsNumber(c))
                {
                    idNum += c;
                }
            }
            // From here on, id holds digits only, and the delimiters are rebuilt from scratch.
            id = idNum;

            // 区切り文字を入れた形式に変換する
            string text = string.Empty;
            for (var i = 0; i < id.Length; i++)
            {
                // A delimiter goes before digit index 4 and digit index 8. "123456789012" becomes
                // "1234  5678  9012"; digits past 12 get no further delimiters.
                if (i == 4 || i == 8)
                {
                    if (char.IsNumber(id[i]))
                    {
                        text += DELIMITER;
                        text += id[i];
                    }
                }
                else
                {
                    if (char.IsNumber(id[i]))
                    {
                        text += id[i];
                    }

                }
            }
            return text;
        }

        public string Id
        {
            // Returns the displayed text without delimiters, e.g. "1234  5678  9012" gives
            // "123456789012".
            get { return ConvertId(Text); }
            // The value passes through SetTextField, so it is regrouped with delimiters before
            // being shown.
            set { Text = value; }
        }

        // ======================================================================================
        // 継承メソッド

        protected override bool Validate()
        {
            // Requires exactly 12 digits; the delimiters are not counted.
            return Id.Length == VALID_USER_ID_COUNT && base.Validate();
        }

        protected override void SetTextField(string text)
        {
            // Any text, typed or set in code, is reduced to digits and regrouped before the base
            // filter runs.
            base.SetTextField(ConvertIdWithDelimiter(text));
        }

        protected override void SetKeyboardText(string text)
        {
            if (mDestroy || mKeyboard == null)
            {
                return;
            }
            // Ignores the argument and gives the keyboard the digits only. The number pad edits
            // plain digits, and the per-frame copy adds the delimiters back.
            mKeyboard.text = Id;
        }

        protected override void OnChangedInEditor(pumpkin.events.CEvent e)
        {
            // Passes the field's own text back through the reformatting SetTextField.
            SetTextField(mInput_txt.text);
        }
    }
}
