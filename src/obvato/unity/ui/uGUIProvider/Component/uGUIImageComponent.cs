/*
 * Wraps a uGUIImage widget built on this object's GameObject and exposes its image settings as
 * pass-through properties, so callers set sprite, color, material, type and fill through the
 * component. The constructor runs the base constructor first, then Init creates the widget from
 * GameObject. Every forwarding property depends on that widget. Alpha works on the image script's
 * color directly rather than through the Color property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Widget;

// *******************************************************************************
// Unity U(niversal)G(raphical)U(ser)I(nterface)でUIを構成する。
// この要素はImageオブジェクトに相当するUI要素
// *******************************************************************************
namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUIImageComponent : uGUIGameObject, IuGUIImage
    {
        /// <summary>
        /// Assigned by Init during construction; calling Init again replaces it with a new wrapper.
        /// </summary>
        protected uGUIImage imageWidget = null;

        /// <summary>
        /// Falls back to the object name "Image".
        /// </summary>
        public uGUIImageComponent() : this("Image") { }
		
        public uGUIImageComponent(string objectName) : base(objectName)
        {
            // Runs after the base constructor has finished, so Init reads GameObject as the base
            // left it.
            Init();
        }

        public UnityEngine.UI.Image ImageScript
        {
            set
            {
                imageWidget.ImageScript = value;
            }
            get
            {
                return imageWidget.ImageScript;
            }
        }

        public Sprite Sprite
        {
            set
            {
                imageWidget.Sprite = value;
            }
            get
            {
                return imageWidget.Sprite;
            }
        }

        public Color Color
        {
            set
            {
                imageWidget.Color = value;
            }
            get
            {
                return imageWidget.Color;
            }
        }

        public Material Material
        {
            set
            {
                imageWidget.Material = value;
            }
            get
            {
                return imageWidget.Material;
            }
        }

        public Image.Type Type
        {
            set
            {
                imageWidget.Type = value;
            }
            get
            {
                return imageWidget.Type;
            }
        }

        public bool FillCenter
        {
            set
            {
                imageWidget.FillCenter = value;
            }
            get
            {
                return imageWidget.FillCenter;
            }
        }

        public float Alpha
        {
            // Color is a struct, so one channel can't be changed in place; the setter keeps r, g
            // and b and swaps in the new alpha, e.g. (1, 0.5, 0, 1) with value 0.3 becomes (1,
            // 0.5, 0, 0.3), with no clamping here.
            set
            {
                ImageScript.color = new Color(
                    ImageScript.color.r,
                    ImageScript.color.g,
                    ImageScript.color.b, value
                );
            }
            get
            {
                return ImageScript.color.a;
            }
        }

        protected void Init()
        {
            imageWidget = new uGUIImage(GameObject);
        }

        /// <summary>
        /// Adds nothing beyond the base step; the widget was already built in the constructor.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
