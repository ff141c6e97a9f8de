/*
 * Dims a camera's view except for one or two rectangular holes with rounded corners. It does this
 * by placing a masking object with a shader in front of the camera. All state is static, so one
 * mask exists at a time. CreateMask must run first because it sets the material. SetMaskByRect
 * turns the rectangles into corner and rounding vectors through RectToVertices. SetMask then picks
 * a one-hole or two-hole shader and writes those vectors to it. RemoveMask destroys the object,
 * and a later CreateMask builds a new one.
 */
using System.Collections.Generic;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	public class RectMaskView
    {
        static Material mat;
        static GameObject obj;
        static Camera camera;

        /// <summary>
        /// This is the corner rounding passed to RectToVertices. Every CreateMask call replaces it.
        /// </summary>
        static float round = 0.02f;

        public RectMaskView()
        {
        }
       
        public static void CreateMask(Camera cam = null, int layer = 11, float r = 0.02f)
        {
            // The camera is reassigned on every call, but an existing mask object is not moved to
            // it.
            camera = cam == null ? GameObject.Find("OtherCam/Main3DBackCamera").GetComponent<Camera>() : cam;
            if (obj == null)
            {
                obj = Object.Instantiate(Resources.Load("GameBoardPrefabs/MaskObj")) as GameObject;
                // The object is placed 0.4 units in front of the camera, along its forward
                // direction.
                obj.transform.position = camera.transform.forward * 0.4f + camera.transform.position;
                obj.transform.rotation = Quaternion.LookRotation(camera.transform.position);
                UnityUtils.SetLayer(obj, layer);
                // Renderer.material returns this renderer's own material instance, so shader
                // changes affect only the mask.
                mat = obj.GetComponent<Renderer>().material;
            }

            round = r;
        }

        public static void SetAlpha(float a)
        {
            // Calls made before CreateMask or after RemoveMask do nothing.
            if (mat == null) return;
            a = Mathf.Clamp(a, 0, 0.6f);//透明度の最大は0.6
            mat.SetFloat("_Alpha", a);
        }

        public static void SetMaskByRect(Rect rect, Rect? rect2 = null)
        {
            // rect2 is an optional second rectangle. Both rectangles and the current rounding go
            // to RectToVertices, and the VerticalObject it returns is applied.
            SetMask(new RectToVertices(rect, rect2, round).GetVO());
        }

        private static void SetMask(VerticalObject vo)
        {
            // The shader is chosen by the number of rectangles. Any other count keeps the current
            // shader.
            if (vo.Dic.Count == 1)
            {
                mat.shader = Resources.Load<Shader>("Shaders/RectMask");
            }
            else if (vo.Dic.Count == 2)
            {
                mat.shader = Resources.Load<Shader>("Shaders/RectMaskX2");
            }

            foreach (var d in vo.Dic)
            {
                // The corner vertices and the rounded corner vectors are sent to the shader here.
                mat.SetVector(PropertyName(d.Key, d.Value.VertTL.PropertyName), d.Value.VertTL.Value);
                mat.SetVector(PropertyName(d.Key, d.Value.VertTR.PropertyName), d.Value.VertTR.Value);
                mat.SetVector(PropertyName(d.Key, d.Value.VertBL.PropertyName), d.Value.VertBL.Value);
                mat.SetVector(PropertyName(d.Key, d.Value.VertBR.PropertyName), d.Value.VertBR.Value);
                // The rounding vectors are read through Verticle, so this cast assumes each entry
                // is a Verticle.
                var v = (Verticle)d.Value;
                mat.SetVector(PropertyName(d.Key, v.RoundTL.PropertyName), v.RoundTL.Value);
                mat.SetVector(PropertyName(d.Key, v.RoundTR.PropertyName), v.RoundTR.Value);
                mat.SetVector(PropertyName(d.Key, v.RoundBL.PropertyName), v.RoundBL.Value);
                mat.SetVector(PropertyName(d.Key, v.RoundBR.PropertyName), v.RoundBR.Value);
            }
        }

        static string PropertyName(int index, string name)
        {
            // With index 1, "_VertTL" stays "_VertTL"; with index 2 it becomes "_VertTL2". So the
            // first rectangle uses the plain names and the second gets a numeric suffix.
            return index == 1 ? name : string.Format("{0}{1}", name, index);
        }

        public static void RemoveMask()
        {
            if (obj != null)
            {
                // After DestroyImmediate, Unity makes obj compare equal to null, so the next
                // CreateMask builds a new object. The rounding value is kept.
                camera = null;
                mat = null;
                Object.DestroyImmediate(obj);
            }
        }
    }

    /// <summary>
    /// This collects rectangles under keys that start at 1 and go up by one with each Add, which
    /// matches the naming rule in PropertyName.
    /// </summary>
    struct VerticalObject
    {
        public Dictionary<int, IVerticle> Dic;

        float round;
        int Index;

        public VerticalObject(float round) : this()
        {
            Round = round;
            Dic = new Dictionary<int, IVerticle>();
            Index = 0;
        }

        public float Round
        {
            get { return round; }
            private set { round = value; }
        }

        public void Add(Verticle verticle)
        {
            // Index is raised before the insert, so the first rectangle gets key 1 and the second
            // key 2. Because this is a struct, Add changes Index only on the copy it is called on,
            // while Dic is a shared reference.
            Dic.Add(Index += 1, verticle);
        }
    }

    /// <summary>
    /// Holds eight shader vectors for one rectangle: its four corners and four rounding vectors,
    /// each paired with its property name.
    /// </summary>
    class Verticle : IVerticle
    {
        public Verticle(Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Vector3 rtl, Vector3 rtr, Vector3 rbl, Vector3 rbr)
        {
            VertTL = new ShaderProperty("_VertTL", tl);
            VertTR = new ShaderProperty("_VertTR", tr);
            VertBL = new ShaderProperty("_VertBL", bl);
            VertBR = new ShaderProperty("_VertBR", br);

            RoundTL = new ShaderProperty("_RoundTL", rtl);
            RoundTR = new ShaderProperty("_RoundTR", rtr);
            RoundBL = new ShaderProperty("_RoundBL", rbl);
            RoundBR = new ShaderProperty("_RoundBR", rbr);
        }

        public ShaderProperty VertTL { get; private set; }
        public ShaderProperty VertTR { get; private set; }
        public ShaderProperty VertBL { get; private set; }
        public ShaderProperty VertBR { get; private set; }

        public ShaderProperty RoundTL { get; private set; }
        public ShaderProperty RoundTR { get; private set; }
        public ShaderProperty RoundBL { get; private set; }
        public ShaderProperty RoundBR { get; private set; }
    }

    /// <summary>
    /// Pairs a shader property name with its value. When passed to SetVector, the Vector3 becomes a
    /// Vector4 with w = 0.
    /// </summary>
    struct ShaderProperty
    {
        public ShaderProperty(string propertyName, Vector3 value) : this()
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }
        public Vector3 Value { get; private set; }
    }
}
