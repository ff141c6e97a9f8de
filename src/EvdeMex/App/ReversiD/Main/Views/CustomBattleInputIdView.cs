/*
 * Handles the input for a custom battle's numeric id. It opens a number pad, left-aligns the text,
 * and strips every character that CharUtils.IsNumber rejects before the text reaches the base
 * field. For example, "12-34" is stored as "1234". VALID_MAX_COUNT is passed to the base
 * constructor.
 */
using UnityEngine;

using pumpkin.text;
using pumpkin.display;

using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{

    /// <summary>
    /// 大会番号の入力.
    /// </summary>
    public class CustomBattleInputIdView
        : InputTextView
    {

        public const int VALID_MAX_COUNT = 12;

        /// <summary>
        /// 大会番号の入力.
        /// </summary>
        public CustomBattleInputIdView(MovieClip asset)
            : base(asset, false, 56, VALID_MAX_COUNT)
        {
            mKeyboardType = TouchScreenKeyboardType.NumberPad;

            mInput_txt.x = 20;
            mInput_txt.y = 20;
        }

        /// <summary>
        /// 文字を左揃えで取得する
        /// </summary>
        protected override int GetTextFieldAlign()
        {
            return TextFieldAlign.LEFT;
        }

        /// <summary>
        /// テキストフィールドにセットする
        /// </summary>
        protected override void SetTextField(string text)
        {
            // The filtered string is rebuilt from scratch on each set, so every non-digit
            // character is dropped, wherever it appears.
            string inputId = string.Empty;

            foreach (char c in text)
            {
                if (CharUtils.IsNumber(c, true))
                {
                    inputId += c;
                }
            }

            base.SetTextField(inputId);
        }
    }

}
