/*
 * Adds an Image to a GameObject at construction and forwards its sprite, colour, material, type
 * and fill settings as properties.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;
namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class uGUIImage : IuGUIImage
    {
        public uGUIImage(GameObject gameObject)
        {
            ImageScript = gameObject.AddComponent<Image>();
        }

        /// <summary>
        /// Settable; assigning another Image retargets every property without removing the one
        /// added here.
        /// </summary>
        public Image ImageScript { get; set; }

        /// <summary>
        /// 押しボタンに張る画像
        /// </summary>
        public Sprite Sprite
        {
            get
            {
                return ImageScript.sprite;
            }

            set
            {
                ImageScript.sprite = value;
            }
        }

        /// <summary>
        /// 押しボタンの色とアルファ（不透明度）
        /// </summary>
        public Color Color
        {
            get
            {
                return ImageScript.color;
            }

            set
            {
                ImageScript.color = value;
            }
        }

        /// <summary>
        /// Reading returns the Image's material, which the Graphic class replaces with a default
        /// when none is assigned.
        /// </summary>
        public Material Material
        {
            get
            {
                return ImageScript.material;
            }

            set
            {
                ImageScript.material = value;
            }
        }
        public Image.Type Type
        {
            get
            {
                return ImageScript.type;
            }

            set
            {
                ImageScript.type = value;
            }
        }

        /// <summary>
        /// Affects only the Sliced and Tiled types: when false, the centre of the sprite is left
        /// undrawn.
        /// </summary>
        public bool FillCenter
        {
            get
            {
                return ImageScript.fillCenter;
            }

            set
            {
                ImageScript.fillCenter = value;
            }
        }

        /// <summary>
        /// Alpha is rebuilt into a new Color because Color is a struct; (1,1,1,1) with Alpha 0.25
        /// becomes (1,1,1,0.25), leaving RGB unchanged.
        /// </summary>
        public float Alpha
        {
            get
            {
                return ImageScript.color.a;
            }

            set
            {
                ImageScript.color = new Color(ImageScript.color.r, ImageScript.color.g, ImageScript.color.b, value);
            }
        }
    }
}
