/*
 * Wraps a RawImage on the base GameObject. The constructor runs Init, which adds the component
 * through a uGUIRawImage widget, and each property forwards to that widget. Initialize adds
 * nothing beyond the base setup.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;
namespace obvato.unity.ui.uGUIProvider.Component
{
    /// <summary>
    /// RawImageコンポーネント
    /// </summary>
    public class uGUIRawImageComponent : uGUIGameObject, IuGUIRawImage
    {
        private const string DEFAULT_IMAGE_NAME = "Image";
        /// <summary>
        /// Protected so subclasses can reach the widget; only Init assigns it.
        /// </summary>
        protected uGUIRawImage rawImageWidget;

        public uGUIRawImageComponent() : this(DEFAULT_IMAGE_NAME)
        {

        }

        public uGUIRawImageComponent(string objectName) : base(objectName)
        {
            Init();
        }

        public RawImage RawImageScript
        {
            get { return rawImageWidget.RawImageScript; }
            set { rawImageWidget.RawImageScript = value; }
        }

        /// <summary>
        /// Goes straight to the RawImage script instead of the widget's Texture property; both
        /// touch the same texture.
        /// </summary>
        public Texture Texture
        {
            get { return rawImageWidget.RawImageScript.texture; }
            set { rawImageWidget.RawImageScript.texture = value; }
        }

        public Color Color
        {
            get { return rawImageWidget.Color; }
            set { rawImageWidget.Color = value; }
        }

        public Material Material
        {
            get { return rawImageWidget.Material; }
            set { rawImageWidget.Material = value; }
        }

        /// <summary>
        /// Rebuilds the widget's Color with the new alpha, since Color is a struct; (0.2,0.4,0.6,1)
        /// with Alpha 0 becomes (0.2,0.4,0.6,0).
        /// </summary>
        public float Alpha
        {
            get { return rawImageWidget.Color.a; }
            set { rawImageWidget.Color = new Color(rawImageWidget.Color.r, rawImageWidget.Color.g, rawImageWidget.Color.b, value); }
        }

        protected void Init()
        {
            rawImageWidget = new uGUIRawImage(GameObject);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
