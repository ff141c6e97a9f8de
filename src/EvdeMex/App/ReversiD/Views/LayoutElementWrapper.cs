/*
 * Adapts a GameObject with a mesh so it can be used as an ILayoutElement. It exposes a ReqLayout
 * flag for callers, and a map from each distinct world-space mesh vertex to its screen point.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Views
{
    public class LayoutElementWrapper : ILayoutElement
    {
        private readonly GameObject gameObject;
        private readonly Mesh mesh;

        public LayoutElementWrapper(GameObject go)
        {
            gameObject = go;
            // The mesh is read once here, so a GameObject without a MeshFilter fails during
            // construction.
            mesh = gameObject.GetComponent<MeshFilter>().mesh;
        }

        public bool ReqLayout { get;set; }

        /// <summary>
        /// Distinct is needed because ToDictionary throws on a duplicate key. The screen points
        /// come from WorldToScreen, called with a null camera argument.
        /// </summary>
        public Dictionary<Vector3,Vector2> Vertices3DTo2D
        {
            //ローカル座標からワールド座標のプロジェクトされたXY座標にする
            get {
                // Rebuilt on every read; vertices that land on the same world point share one
                // key.
                return mesh.vertices
                .Select(v => gameObject.transform.TransformPoint(v))
                .Distinct()
                .ToDictionary(v =>v, v =>UnityUtils.WorldToScreen(v, null));
            }
        }
    }
}
