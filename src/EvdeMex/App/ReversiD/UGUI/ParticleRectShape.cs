/*
 * Sizes this particle system's emission shape to its UI rectangle once, in Start. It uses the
 * RectTransform's world-space size, scaled by scaleX and scaleY, as a flat box.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.UGUI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleRectShape : MonoBehaviour
    {
        [Range(0, 1)]
        public float scaleX = 1;
        [Range(0, 1)]
        public float scaleY = 1;

        private void Start()
        {
            var rectTransform = GetComponent<RectTransform>();
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Corners 0 and 2 are bottom-left and top-right, and Abs keeps the size positive. For
            // example, a rect 800 by 600 world units with scaleX 0.5 gives a 400 by 600 box.
            var width = Mathf.Abs(corners[2].x - corners[0].x);
            var height = Mathf.Abs(corners[2].y - corners[0].y);
            width *= scaleX;
            height *= scaleY;
            var ps = GetComponent<ParticleSystem>();
            var shape = ps.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Box;
            shape.scale = new Vector3(width, height, 0);
        }
    }
}
