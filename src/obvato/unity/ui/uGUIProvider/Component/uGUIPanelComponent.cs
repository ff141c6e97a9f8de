/*
 * Configures an Image component as a translucent panel that fills its parent. After the base image
 * setup it applies a sliced background, stretch anchors with a zero size delta, and alpha 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Widget;
using obvato.unity.ui.uGUIProvider.Component;
namespace obvato.unity.ui.uGUIProvider.Component
{
    /// <summary>
    /// Panelコンポーネント
    /// </summary>
    public class uGUIPanelComponent : uGUIImageComponent, IuGUIImage
    {
        public uGUIPanelComponent() : this("Panel")
        {

        }

        public uGUIPanelComponent(string objectName) : base(objectName)
        {
        }

        public override void Initialize()
        {
            // The base setup runs first so the values below override whatever it sets.
            base.Initialize();

            Material.mainTexture = Resources.Load<Texture>("images/white10x10");
            Type = Image.Type.Sliced;

            X = 0;
            Y = 0;
            AnchoredMin = new Vector2(0, 0);
            AnchoredMax = new Vector2(1, 1);
            SizeDelta = new Vector2(0, 0);
            Alpha = 0.5f;
        }
    }
}
