/*
 * Adds a Button to a GameObject and exposes it through property accessors. Transition, navigation
 * and the click event forward straight to the Button, while the colour and timing properties go
 * through ColorBlock. ColorBlock is a struct returned by copy, so each of those setters reads the
 * whole block, changes one field and writes the block back.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class uGUIButton : IuGUIButton
    {

        public uGUIButton(GameObject gameObject)
        {
            ButtonScript = gameObject.AddComponent<Button>();
        }

        /// <summary>
        /// Points at the Button added by the constructor; reassigning it redirects every property
        /// below.
        /// </summary>
        public Button ButtonScript { get; set; }

        public Selectable.Transition Transition
        {
            get
            {
                return ButtonScript.transition;
            }

            set
            {
                ButtonScript.transition = value;
            }
        }

        /// <summary>
        /// 個別の変数を格納した輪郭
        /// </summary>
        public ColorBlock ColorBlock
        {
            get
            {
                return ButtonScript.colors;
            }

            set
            {
                ButtonScript.colors = value;
            }
        }

        /// <summary>
        /// ボタンが通常の状態の時のカラー
        /// </summary>
        public Color NormalColor
        {
            get
            {
                return ColorBlock.normalColor;
            }

            set
            {
                // Copy, modify, write back: changing ColorBlock.normalColor in place would not
                // compile, since the getter returns a copy of the struct. Assigning the block back
                // is what makes the Button apply the new colours.
                ColorBlock colorBlock = ColorBlock;
                colorBlock.normalColor = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// ボタンが強調された状態のカラー
        /// </summary>
        public Color HighlightedColor
        {
            get
            {
                return ColorBlock.highlightedColor;
            }

            set
            {
                ColorBlock colorBlock = ColorBlock;
                colorBlock.highlightedColor = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// ボタンが圧迫された状態のカラー
        /// </summary>
        public Color PressedColor
        {
            get
            {
                return ColorBlock.pressedColor;
            }

            set
            {
                ColorBlock colorBlock = ColorBlock;
                colorBlock.pressedColor = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// ボタンが非活性化された状態のカラー
        /// </summary>
        public Color DisabledColor
        {
            get
            {
                return ColorBlock.disabledColor;
            }

            set
            {
                ColorBlock colorBlock = ColorBlock;
                colorBlock.disabledColor = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// カラー乗数
        /// </summary>
        public float ColorMultiplier
        {
            get
            {
                return ColorBlock.colorMultiplier;
            }

            set
            {
                // Same copy-and-assign pattern. colorMultiplier scales the tint, so a multiplier
                // of 2 on a (0.5,0.5,0.5) tint gives white.
                ColorBlock colorBlock = ColorBlock;
                colorBlock.colorMultiplier = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// ボタンが状態を遷移する時に使われるフェードダフレーション
        /// </summary>
        public float FadeDuration
        {
            get
            {
                return ColorBlock.fadeDuration;
            }

            set
            {
                // The number of seconds a colour tint transition takes to fade between states.
                ColorBlock colorBlock = ColorBlock;
                colorBlock.fadeDuration = value;
                ColorBlock = colorBlock;
            }
        }

        public Navigation Navigation
        {
            get
            {
                return ButtonScript.navigation;
            }

            set
            {
                ButtonScript.navigation = value;
            }
        }

        /// <summary>
        /// The getter returns the live event object, so AddListener on the result registers with
        /// the Button. The setter replaces the object, and listeners on the old one stop firing.
        /// </summary>
        public Button.ButtonClickedEvent OnClick
        {
            get
            {
                return ButtonScript.onClick;
            }

            set
            {
                ButtonScript.onClick = value;
            }
        }
    }
}
