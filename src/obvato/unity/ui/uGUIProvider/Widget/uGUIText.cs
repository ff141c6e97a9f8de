/*
 * Adds a Text component to a GameObject at construction and forwards its settings as properties,
 * each reading and writing the component directly. Alpha is the one derived value: it goes through
 * this class's Color property, so any change to how Color is stored carries over to it.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;
namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// テキストウィジット
    /// </summary>
    public class uGUIText : IuGUIText
    {
        public uGUIText(GameObject gameObject)
        {
            TextScript = gameObject.AddComponent<Text>();
        }

        /// <summary>
        /// Refers to the Text added by the constructor; reassigning it retargets every property
        /// without removing that component.
        /// </summary>
        public Text TextScript { get; set; }

        public string Text
        {
            get
            {
                return TextScript.text;
            }

            set
            {
                TextScript.text = value;
            }
        }

        public Font Font
        {
            get
            {
                return TextScript.font;
            }

            set
            {
                TextScript.font = value;
            }
        }

        public Color Color
        {
            get
            {
                return TextScript.color;
            }

            set
            {
                TextScript.color = value;
            }
        }

        public int FontSize
        {
            get
            {
                return TextScript.fontSize;
            }

            set
            {
                TextScript.fontSize = value;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return TextScript.fontStyle;
            }

            set
            {
                TextScript.fontStyle = value;
            }
        }

        public float LineSpacing
        {
            get
            {
                return TextScript.lineSpacing;
            }

            set
            {
                TextScript.lineSpacing = value;
            }
        }

        /// <summary>
        /// When true, tags such as &lt;b&gt; or &lt;color&gt; in Text are parsed as formatting
        /// instead of shown literally.
        /// </summary>
        public bool SupportRichText
        {
            get
            {
                return TextScript.supportRichText;
            }

            set
            {
                TextScript.supportRichText = value;
            }
        }

        /// <summary>
        /// A TextAnchor value that places the text in its rect; for example, MiddleCenter centres
        /// it both ways.
        /// </summary>
        public TextAnchor Alignment
        {
            get
            {
                return TextScript.alignment;
            }

            set
            {
                TextScript.alignment = value;
            }
        }

        /// <summary>
        /// Wrap breaks lines at the rect width; Overflow lets lines run past it.
        /// </summary>
        public HorizontalWrapMode HorizontalOverflow
        {
            get
            {
                return TextScript.horizontalOverflow;
            }

            set
            {
                TextScript.horizontalOverflow = value;
            }
        }

        /// <summary>
        /// Truncate hides lines below the rect; Overflow lets them extend beyond it.
        /// </summary>
        public VerticalWrapMode VerticalOverflow
        {
            get
            {
                return TextScript.verticalOverflow;
            }

            set
            {
                TextScript.verticalOverflow = value;
            }
        }

        /// <summary>
        /// Built on the Color property: setting 0.5 on black text gives (0,0,0,0.5), which is how
        /// the placeholder component gets its translucent text.
        /// </summary>
        public float Alpha
        {
            get
            {
                return Color.a;
            }

            set
            {
                Color = new Color(Color.r, Color.g, Color.b, value);
            }
        }
    }
}
