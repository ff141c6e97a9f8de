/*
 * Builds an input field as one GameObject carrying both an Image and an InputField, plus two child
 * text objects, and exposes both components through one set of properties. The constructor runs
 * Init, which adds the Image and the InputField through two widget wrappers on the same
 * GameObject. Every image and input-field property here forwards to one of those wrappers.
 * Initialize, which overrides the base, then creates the placeholder and text children and wires
 * their Text scripts into the InputField, so it needs the constructor's widgets to exist first.
 * The field ends at 160x30 with a sliced background.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;


namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUIInputFieldComponent : uGUIGameObject, IuGUIInputField, IuGUIImage
    {
        /// <summary>
        /// Wraps the Image added in Init and backs the IuGUIImage members of this class.
        /// </summary>
        uGUIImage imageWidget;
        /// <summary>
        /// Wraps the InputField added in Init on the same GameObject and backs the IuGUIInputField
        /// members.
        /// </summary>
        uGUIInputField inputFieldWidget;
        /// <summary>
        /// Child created in Initialize whose Text becomes the InputField's placeholder graphic;
        /// null until Initialize runs.
        /// </summary>
        uGUIPlaceholderComponent uGUIPlaceholderComponent;
        /// <summary>
        /// Child created in Initialize whose Text becomes the InputField's text component; null
        /// until then.
        /// </summary>
        uGUITextComponent uGUITextComponent;

        /// <summary>
        /// Default constructor names the GameObject "InputField" and chains to the named
        /// constructor, so Init still runs.
        /// </summary>
        public uGUIInputFieldComponent() : this("InputField")
        {

        }

        public uGUIInputFieldComponent(string objectName) : base(objectName)
        {
            // The widgets are created here, before any property access, because every forwarding
            // property dereferences them.
            Init();
        }

        /// <summary>
        /// uGUI.IuGUIImageプロパティ
        /// </summary>
        public Image ImageScript
        {
            get { return imageWidget.ImageScript; }
            set { imageWidget.ImageScript = value; }
        }

        public Sprite Sprite
        {
            get { return imageWidget.Sprite; }
            set { imageWidget.Sprite = value; }
        }

        public Color Color
        {
            get { return imageWidget.Color; }
            set { imageWidget.Color = value; }
        }

        public Material Material
        {
            get { return imageWidget.Material; }
            set { imageWidget.Material = value; }
        }

        public Image.Type Type
        {
            get { return imageWidget.Type; }
            set { imageWidget.Type = value; }
        }

        public bool FillCenter
        {
            get { return imageWidget.FillCenter; }
            set { imageWidget.FillCenter = value; }
        }

        /// <summary>
        /// Reads and writes ImageScript.color directly rather than going through imageWidget. The
        /// setter rebuilds the Color and keeps r, g and b, so (1,1,1,1) with Alpha 0.3 becomes
        /// (1,1,1,0.3).
        /// </summary>
        public float Alpha
        {
            get { return ImageScript.color.a; }
            set { ImageScript.color = new Color(ImageScript.color.r, ImageScript.color.g, ImageScript.color.b, value); }
        }

        /// <summary>
        /// uGUI.IuGUIInputFieldプロパティ
        /// </summary>
        public InputField InputFieldScript
        {
            get { return inputFieldWidget.InputFieldScript; }
            set { inputFieldWidget.InputFieldScript = value; }
        }

        public Selectable.Transition Transition
        {
            get { return inputFieldWidget.Transition; }
            set { inputFieldWidget.Transition = value; }
        }

        /// <summary>
        /// 個別の変数を格納した輪郭
        /// </summary>
        public ColorBlock ColorBlock
        {
            get { return inputFieldWidget.ColorBlock; }
            set { inputFieldWidget.ColorBlock = value; }
        }

        /// <summary>
        /// ボタンが通常の状態の時のカラー
        /// </summary>
        public Color NormalColor
        {
            get { return inputFieldWidget.NormalColor; }
            set { inputFieldWidget.NormalColor = value; }
        }

        /// <summary>
        /// ボタンが強調された状態のカラー
        /// </summary>
        public Color HighlightedColor
        {
            get { return inputFieldWidget.HighlightedColor; }
            set { inputFieldWidget.HighlightedColor = value; }
        }

        /// <summary>
        /// ボタンが圧迫された状態のカラー
        /// </summary>
        public Color PressedColor
        {
            get { return inputFieldWidget.PressedColor; }
            set { inputFieldWidget.PressedColor = value; }
        }

        /// <summary>
        /// ボタンが非活性化された状態のカラー
        /// </summary>
        public Color DisabledColor
        {
            get { return inputFieldWidget.DisabledColor; }
            set { inputFieldWidget.DisabledColor = value; }
        }

        /// <summary>
        /// カラー乗数
        /// </summary>
        public float ColorMultiplier
        {
            get { return inputFieldWidget.ColorMultiplier; }
            set { inputFieldWidget.ColorMultiplier = value; }
        }

        /// <summary>
        /// ボタンが状態を遷移する時に使われるフェードダフレーション
        /// </summary>
        public float FadeDuration
        {
            get { return inputFieldWidget.FadeDuration; }
            set { inputFieldWidget.FadeDuration = value; }
        }

        public Navigation Navigation
        {
            get { return inputFieldWidget.Navigation; }
            set { inputFieldWidget.Navigation = value; }
        }

        public Text TextComponent
        {
            get { return inputFieldWidget.TextComponent; }
            set { inputFieldWidget.TextComponent = value; }
        }

        public string Text
        {
            get { return inputFieldWidget.Text; }
            set { inputFieldWidget.Text = value; }
        }

        public int CharacterLimit
        {
            get { return inputFieldWidget.CharacterLimit; }
            set { inputFieldWidget.CharacterLimit = value; }
        }

        public InputField.ContentType ConvertType
        {
            get { return inputFieldWidget.ConvertType; }
            set { inputFieldWidget.ConvertType = value; }
        }

        public InputField.LineType LineType
        {
            get { return inputFieldWidget.LineType; }
            set { inputFieldWidget.LineType = value; }
        }

        public Graphic Placeholder
        {
            get { return inputFieldWidget.Placeholder; }
            set { inputFieldWidget.Placeholder = value; }
        }

        public float CaretBlinkRate
        {
            get { return inputFieldWidget.CaretBlinkRate; }
            set { inputFieldWidget.CaretBlinkRate = value; }
        }

        public Color SelectionColor
        {
            get { return inputFieldWidget.SelectionColor; }
            set { inputFieldWidget.SelectionColor = value; }
        }

        public bool ShouldHideMobileInput
        {
            get { return inputFieldWidget.ShouldHideMobileInput; }
            set { inputFieldWidget.ShouldHideMobileInput = value; }
        }

        /// <summary>
        /// Write-only: replaces the InputField's onValueChanged event object, so listeners added to
        /// the previous object no longer fire.
        /// </summary>
        public InputField.OnChangeEvent OnChangeEvent
        {
            set { inputFieldWidget.OnChangeEvent = value; }
        }

        /// <summary>
        /// Called from the named constructor; both widgets share the GameObject supplied by the
        /// base class.
        /// </summary>
        public void Init()
        {
            imageWidget = new uGUIImage(this.GameObject);
            inputFieldWidget = new uGUIInputField(GameObject);
        }

        public override void Initialize()
        {
            // Children come first: Placeholder and TextComponent take their Text scripts, which
            // exist only once AddChild has built them.
            uGUIPlaceholderComponent = AddChild<uGUIPlaceholderComponent>();
            Placeholder = uGUIPlaceholderComponent.TextScript;

            uGUITextComponent = this.AddChild<uGUITextComponent>();
            // Stretch anchors with a (-20,-13) size delta inset the text inside the field. Under
            // RectTransform rules that makes it 20 units narrower and 13 shorter than the parent,
            // for example 140x17 inside the 160x30 set at the end.
            uGUITextComponent.AnchoredMin = new Vector2(0, 0);
            uGUITextComponent.AnchoredMax = new Vector2(1, 1);
            uGUITextComponent.X = 0;
            uGUITextComponent.Y = -0.5f;
            uGUITextComponent.AnchoredPosition = new Vector2(0, -0.5f);
            uGUITextComponent.SizeDelta = new Vector2(-20, -13);
            // Hands the child's Text to the InputField, which renders typed characters into it.
            TextComponent = uGUITextComponent.TextScript;
            // Set after the assignment so it acts on the child's Text; with rich text off, typed
            // markup tags show as literal characters.
            TextComponent.supportRichText = false;

            // Resources.Load returns null if no texture exists at this path under a Resources
            // folder, which leaves the material without a main texture.
            Material.mainTexture = Resources.Load<Texture>("images/white10x10");
            // Sliced draws the sprite as nine regions and keeps the corner regions unscaled as the
            // field resizes.
            Type = Image.Type.Sliced;

            // Places the field at the origin with a 160-by-30 size; the stretched children follow
            // this size through their anchors.
            X = 0;
            Y = 0;
            SizeDelta = new Vector2(160, 30);
        }
    }
}
