/*
 * Adds a RawImage to a GameObject at construction and forwards its texture, colour and material,
 * with an alpha accessor built on the colour.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class uGUIRawImage : IuGUIRawImage
    {
        public uGUIRawImage(GameObject gameObject)
        {
            RawImageScript = gameObject.AddComponent<RawImage>();
        }

        /// <summary>
        /// Settable; reassigning it retargets every property below without removing the RawImage
        /// added by the constructor.
        /// </summary>
        public RawImage RawImageScript { get; set; }

        /// <summary>
        /// RawImageに載せるTexture
        /// </summary>
        public Texture Texture
        {
            get
            {
                return RawImageScript.texture;
            }

            set
            {
                RawImageScript.texture = value;
            }
        }

        /// <summary>
        /// 押しボタンの色とアルファ（不透明度）
        /// </summary>
        public Color Color
        {
            get
            {
                return RawImageScript.color;
            }

            set
            {
                RawImageScript.color = value;
            }
        }

        public Material Material
        {
            get
            {
                return RawImageScript.material;
            }

            set
            {
                RawImageScript.material = value;
            }
        }

        /// <summary>
        /// Color is a struct, so the setter builds a new one from the current r, g and b and the
        /// given alpha; for example, (0,0,0,1) with 0.5 becomes (0,0,0,0.5).
        /// </summary>
        public float Alpha
        {
            get
            {
                return RawImageScript.color.a;
            }

            set
            {
                RawImageScript.color = new Color(RawImageScript.color.r, RawImageScript.color.g, RawImageScript.color.b, value);
            }
        }
    }
}
