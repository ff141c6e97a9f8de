/*
 * Gives a GameObject a Text component and forwards every text property to a uGUIText widget. The
 * constructor adds the Text through Init and sets a default font and colour. Initialize,
 * overriding the base, then centres the object at a fixed size. Subclasses such as the placeholder
 * keep the constructor defaults but can replace the layout by overriding Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Widget;
namespace obvato.unity.ui.uGUIProvider.Component
{
    /// <summary>
    /// テキストコンポーネント
    /// Textウィジットへの代行
    /// </summary>
    public class uGUITextComponent : uGUIGameObject, IuGUIText
    {
        /// <summary>
        /// Created in Init during construction; every forwarding property depends on it.
        /// </summary>
        private uGUIText textWidget;

        public uGUITextComponent() : this("Text")
        {

        }

        public uGUITextComponent(string objectName) : base(objectName)
        {
            Init();
        }

        /// <summary>
        /// uGUI.IuGUITextプロパティ
        /// </summary>
        public Text TextScript
        {
            get { return textWidget.TextScript; }
            set { textWidget.TextScript = value; }
        }

        public string Text
        {
            get { return textWidget.Text; }
            set { textWidget.Text = value; }
        }

        public Font Font
        {
            get { return textWidget.Font; }
            set { textWidget.Font = value; }
        }

        public Color Color
        {
            get { return textWidget.Color; }
            set { textWidget.Color = value; }
        }

        public int FontSize
        {
            get { return textWidget.FontSize; }
            set { textWidget.FontSize = value; }
        }

        public FontStyle FontStyle
        {
            get { return textWidget.FontStyle; }
            set { textWidget.FontStyle = value; }
        }

        public float LineSpacing
        {
            get { return textWidget.LineSpacing; }
            set { textWidget.LineSpacing = value; }
        }

        public bool SupportRichText
        {
            get { return textWidget.SupportRichText; }
            set { textWidget.SupportRichText = value; }
        }

        public TextAnchor Alignment
        {
            get { return textWidget.Alignment; }
            set { textWidget.Alignment = value; }
        }

        public HorizontalWrapMode HorizontalOverflow
        {
            get { return textWidget.HorizontalOverflow; }
            set { textWidget.HorizontalOverflow = value; }
        }

        public VerticalWrapMode VerticalOverflow
        {
            get { return textWidget.VerticalOverflow; }
            set { textWidget.VerticalOverflow = value; }
        }

        public float Alpha
        {
            get { return textWidget.Alpha; }
            set { textWidget.Alpha = value; }
        }

        /// <summary>
        /// Runs from the constructor, so the font and colour defaults are in place before any
        /// caller can set them.
        /// </summary>
        private void Init()
        {
            textWidget = new uGUIText(GameObject);
            // Loads the Arial font built into the engine; a Text with no font renders nothing.
            Font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            // Default black text; subclasses that only change Alpha keep this RGB.
            Color = Color.black;
        }

        public override void Initialize()
        {
            // A centre pivot and anchors at (0.5,0.5) make SizeDelta the literal size, so the text
            // is 160x30 and positioned from the parent's centre.
            Pivot = new Vector2(0.5f, 0.5f);
            AnchoredMax = new Vector2(0.5f, 0.5f);
            AnchoredMin = new Vector2(0.5f, 0.5f);
            SizeDelta = new Vector2(160, 30);
            X = 0;
            Y = 0;
        }
    }
}
