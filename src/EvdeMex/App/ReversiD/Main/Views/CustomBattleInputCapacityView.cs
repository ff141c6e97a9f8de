/*
 * Handles a numeric input for the capacity of a new custom battle. Typed text is reduced to
 * digits. A hint line below the field shows the minimum participant count, 80% of the typed value
 * rounded up. On focus loss the text is clamped to the range given at construction. Capacity
 * returns that clamped value on every read, so callers never see a number outside the range.
 */
using UnityEngine;

using pumpkin.text;
using pumpkin.display;
using pumpkin.swf;

using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Main.Views
{

    /// <summary>
    /// 大会作成の人数入力.
    /// </summary>
    public class CustomBattleInputCapacityView
      : InputTextView
    {
        /// <summary>
        /// Range bounds used by ClampCapacity; non-numeric text maps to mMinCapacity.
        /// </summary>
        int mMinCapacity;
        int mMaxCapacity;

        /// <summary>
        /// Hint text below the field. It is borrowed from TTFCache and given back to it in Destroy.
        /// </summary>
        UnityTTFBitmapTextField mMinCapacity_txt;

        public const int VALID_MAX_COUNT = 4;
        /// <summary>
        /// VALID_MAX_COUNT is handed to the base constructor; VALID_MIN_COUNT is not used in this
        /// class.
        /// </summary>
        public const int VALID_MIN_COUNT = 1;

        /// <summary>
        /// 大会作成の人数入力.
        /// </summary>
        public CustomBattleInputCapacityView(MovieClip asset, int maxCapacity, int minCapacity)
            : base(asset, false, 56, VALID_MAX_COUNT)
        {
            mMaxCapacity = maxCapacity;
            mMinCapacity = minCapacity;

            // Requests a number pad, but pasted or other input is still filtered by SetTextField.
            mKeyboardType = TouchScreenKeyboardType.NumberPad;

            mInput_txt.x = 20;
            mInput_txt.y = 20;

            // 最低人数のテキストの追加
            AddMinCapacityText();

            // フォーカスアウト時と同じ事を行う
            OnFocusOut();
        }

        /// <summary>
        /// Capacity の取得.
        /// </summary>
        /// <value>The capacity.</value>
        public int Capacity { get { return ClampCapacity(Text); } }

        /// <summary>
        /// 破棄する.
        /// </summary>
        public override void Destroy()
        {
            // The hint field goes back to the cache before the base teardown.
            RemoveMinCapacityText();
            base.Destroy();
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
            // 数字以外の場合削る。
            string textCapacity = string.Empty;
            // Only characters CharUtils.IsNumber accepts are kept, so "1a2" becomes "12".
            foreach (char c in text)
            {
                if (CharUtils.IsNumber(c, true))
                {
                    textCapacity += c;
                }
            }

            // 最低人数の更新
            float capacity = 0;
            float minCapacity = 0;

            if (float.TryParse(textCapacity, out capacity))
            {
                // An 80% minimum rounded up. For example, 10 gives 8 and 7 gives ceil(5.6), which
                // is 6.
                minCapacity = Mathf.CeilToInt(capacity * 0.8f);
            }

            // Empty or zero text gives 0 here, which clears the hint instead of showing a zero
            // minimum.
            if (minCapacity > 0)
            {
                mMinCapacity_txt.text = "※最低參加人數是" + minCapacity + "人。";
            }
            else
            {
                mMinCapacity_txt.text = string.Empty;
            }

            base.SetTextField(textCapacity);
        }

        protected override void OnFocusOut()
        {
            // Clamps the current text and writes it back through SetTextField. For example, with a
            // range of 2 to 16, "30" becomes "16" and its hint updates to 13.
            SetTextField(ClampCapacity(Text).ToString());
        }

        /// <summary>
        /// 人数をクランプして取得する
        /// </summary>
        int ClampCapacity(string text)
        {
            int capacity;

            if (int.TryParse(text, out capacity))
            {
                capacity = Mathf.Clamp(capacity, mMinCapacity, mMaxCapacity);
            }
            else
            {
                capacity = mMinCapacity;
            }

            return capacity;
        }

        /// <summary>
        /// 最低人数テキストの追加
        /// </summary>
        void AddMinCapacityText()
        {
            TextFormat textFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO,
                                                              ColorUtils.HexToColor(0x7F6559),
                                                              32,
                                                              TextFieldAlign.LEFT, false, 1.2f);
            mMinCapacity_txt = TTFCache.Get(TTFCacheKey.COMMON, textFormat);
            mMinCapacity_txt.width = this.width;
            mMinCapacity_txt.x = -3;
            mMinCapacity_txt.y = this.height + 11;
            mAsset_mc.addChild(mMinCapacity_txt);
        }

        /// <summary>
        /// 最低人数テキストの破棄
        /// </summary>
        void RemoveMinCapacityText()
        {
            if (null != mMinCapacity_txt)
            {
                TTFCache.Cache(mMinCapacity_txt);
                mMinCapacity_txt = null;
            }
        }
    }

}
