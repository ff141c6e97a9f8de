// Stand-in for Unity's renderers and scene components (not Unity's code): Renderer and its kinds,
// MeshFilter, Light, Canvas, CanvasGroup, Skybox. They keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3 }
	public enum LightShadows { None = 0 }

	public class Renderer : Component
	{
		Material[] m_Shared = new Material[0];
		Material[] m_Instances;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Visible here whenever the renderer is enabled and its object is active; Unity's
		/// isVisible is true only while some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// A zero-size box at the object's position, with no mesh or scale involved; Unity returns
		/// the world-space box around what the renderer draws.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instances = null; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = value ?? new Material[0]; m_Instances = null; } }
		// The first read makes the renderer's own copies, as Unity does.
		public Material material
		{
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instances = new[] { value }; }
		}
		public Material[] materials
		{
			get
			{
				if (m_Instances == null)
				{
					m_Instances = new Material[m_Shared.Length];
					for (int i = 0; i < m_Shared.Length; i++) m_Instances[i] = m_Shared[i] == null ? null : new Material(m_Shared[i]);
					m_Shared = (Material[])m_Instances.Clone();
				}
				return m_Instances;
			}
			set { m_Shared = value ?? new Material[0]; m_Instances = (Material[])m_Shared.Clone(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get; set; }
		public Mesh mesh
		{
			get { if (m_Mesh == null) { m_Mesh = sharedMesh != null ? (Mesh)Instantiate(sharedMesh) : new Mesh(); sharedMesh = m_Mesh; } return m_Mesh; }
			set { m_Mesh = value; sharedMesh = value; }
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; }
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class Skybox : Behaviour { public Material material { get; set; } }

}
