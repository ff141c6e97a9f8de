/*
 * Adds an InputField to a GameObject and exposes it through property accessors. Selectable
 * settings and text settings forward directly, while the per-state colours and fade time go
 * through the InputField's ColorBlock. ColorBlock is a struct handed out by copy, so each such
 * setter reads the block, changes one field and assigns it back; a run of setters does one read
 * and one write each. The InputField draws through the Text and Graphic passed to TextComponent
 * and Placeholder, which this class does not create.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Core;
namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class uGUIInputField : IuGUIInputField
    {
        public uGUIInputField(GameObject gameObject)
        {
            InputFieldScript = gameObject.AddComponent<InputField>();
        }

        /// <summary>
        /// Refers to the InputField added in the constructor; replacing it retargets every
        /// property.
        /// </summary>
        public InputField InputFieldScript { get; set; }

        public Selectable.Transition Transition
        {
            get
            {
                return InputFieldScript.transition;
            }

            set
            {
                InputFieldScript.transition = value;
            }
        }

        /// <summary>
        /// 個別の変数を格納した輪郭
        /// </summary>
        public ColorBlock ColorBlock
        {
            get
            {
                return InputFieldScript.colors;
            }

            set
            {
                InputFieldScript.colors = value;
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
                // Copy, change, assign back: the getter returns a copy, so editing it without the
                // final assignment would leave the InputField unchanged.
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
                // Same pattern; fadeDuration is the number of seconds the tint takes to move
                // between states.
                ColorBlock colorBlock = ColorBlock;
                colorBlock.fadeDuration = value;
                ColorBlock = colorBlock;
            }
        }

        /// <summary>
        /// Controls which selectable receives focus when arrow keys or a stick move away from this
        /// field.
        /// </summary>
        public Navigation Navigation
        {
            get
            {
                return InputFieldScript.navigation;
            }

            set
            {
                InputFieldScript.navigation = value;
            }
        }

        /// <summary>
        /// The Text the InputField renders into; until one is set, typed characters have nowhere to
        /// display.
        /// </summary>
        public Text TextComponent
        {
            get
            {
                return InputFieldScript.textComponent;
            }

            set
            {
                InputFieldScript.textComponent = value;
            }
        }

        /// <summary>
        /// Assigning runs the InputField's own text setter, which applies the character limit and
        /// content type to the new value.
        /// </summary>
        public string Text
        {
            get
            {
                return InputFieldScript.text;
            }

            set
            {
                InputFieldScript.text = value;
            }
        }

        /// <summary>
        /// Zero means no limit. A positive value caps the typed length, so with 5 the input
        /// "abcdefg" stops at "abcde".
        /// </summary>
        public int CharacterLimit
        {
            get
            {
                return InputFieldScript.characterLimit;
            }

            set
            {
                InputFieldScript.characterLimit = value;
            }
        }

        /// <summary>
        /// Wraps contentType; choosing a type such as IntegerNumber also sets the field's line,
        /// input, keyboard and validation settings.
        /// </summary>
        public InputField.ContentType ConvertType
        {
            get
            {
                return InputFieldScript.contentType;
            }

            set
            {
                InputFieldScript.contentType = value;
            }
        }

        /// <summary>
        /// Single line, multi-line submit or multi-line newline: decides whether Return submits the
        /// field or inserts a line break.
        /// </summary>
        public InputField.LineType LineType
        {
            get
            {
                return InputFieldScript.lineType;
            }

            set
            {
                InputFieldScript.lineType = value;
            }
        }

        /// <summary>
        /// 入力ボックスが空のとき灰色で表示されるやつ
        /// </summary>
        public Graphic Placeholder
        {
            get
            {
                return InputFieldScript.placeholder;
            }

            set
            {
                InputFieldScript.placeholder = value;
            }
        }

        /// <summary>
        /// キャレット（文字入力位置などを表す縦棒）の点滅県のの速度を秒単位で指定する。
        /// </summary>
        public float CaretBlinkRate { get { return InputFieldScript.caretBlinkRate; } set { InputFieldScript.caretBlinkRate = value; } }

        /// <summary>
        /// テキスト選択に対する色の強調部分。
        /// </summary>
        public Color SelectionColor { get { return InputFieldScript.selectionColor; } set { InputFieldScript.selectionColor = value; } }

        /// <summary>
        /// When true, mobile keyboards hide their own text box above the on-screen keyboard.
        /// </summary>
        public bool ShouldHideMobileInput { get { return InputFieldScript.shouldHideMobileInput; } set { InputFieldScript.shouldHideMobileInput = value; } }

        /// <summary>
        /// Write-only: replaces onValueChanged entirely, so listeners on the previous event object
        /// stop receiving changes.
        /// </summary>
        public InputField.OnChangeEvent OnChangeEvent { set { InputFieldScript.onValueChanged = value; } }
    }
}
