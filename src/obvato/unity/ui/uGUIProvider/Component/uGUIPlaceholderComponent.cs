/*
 * Lays out a text component as an input-field placeholder: stretched to its parent with a
 * (-20,-13) inset and drawn at half alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Component;
namespace obvato.unity.ui.uGUIProvider.Component
{
    /// <summary>
    /// Placeholderコンポーネント
    /// </summary>
    public class uGUIPlaceholderComponent : uGUITextComponent, IuGUIText
    {
        public uGUIPlaceholderComponent() : this("Placeholder")
        {

        }

        public uGUIPlaceholderComponent(string objectName) : base(objectName)
        {

        }

        /// <summary>
        /// Replaces the centred 160x30 text layout because base.Initialize is not called. With the
        /// black colour set by the inherited constructor, Alpha 0.5 gives (0,0,0,0.5).
        /// </summary>
        public override void Initialize()
        {
            X = 0;
            Y = 0;
            AnchoredMin = new Vector2(0, 0);
            AnchoredMax = new Vector2(1, 1);
            AnchoredPosition = new Vector2(0, -0.5f);
            SizeDelta = new Vector2(-20, -13);
            Alpha = 0.5f;
        }
    }
}
