// Stand-in for Unity's physics (not Unity's code): Physics.Raycast tests a ray against the enabled
// BoxColliders of the active objects (in world space, their rotation and scale taken into account).
// Nothing moves by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { Ignore = 1 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public PhysicMaterial material { get; set; }
		/// <summary>
		/// Gives a zero-size box at the object's position, unlike Unity, whose bounds enclose the
		/// whole collider in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float d; Vector3 n;
			if (enabled && Raycast(ray, maxDistance, out d, out n)) { hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this }; return true; }
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			var t = transform;
			var inv = t.worldToLocalMatrix;
			var o = inv.MultiplyPoint3x4(ray.origin) - center;
			var d = inv.MultiplyVector(ray.direction);
			var half = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0; float sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-9f) { if (o[i] < -half[i] || o[i] > half[i]) return false; continue; }
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { var x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			// When the ray starts inside the box, tmin is negative and the exit face at tmax is
			// reported as the hit, whereas Unity does not detect colliders that contain the ray's
			// origin.
			float hitT = tmin >= 0f ? tmin : tmax;
			var localHit = o + d * hitT + center;
			var worldHit = t.TransformPoint(localHit);
			distance = Vector3.Distance(ray.origin, worldHit);
			if (distance > maxDistance) return false;
			var ln = Vector3.zero; ln[axis] = sign;
			normal = t.TransformDirection(ln).normalized;
			return true;
		}
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (var o in HostLoop.EnumerateLiveObjects(typeof(Collider)))
			{
				var c = (Collider)o;
				if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
				if (c.isTrigger && !queriesHitTriggers) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			// Hits come back sorted nearest first, while Unity gives RaycastAll results in no set
			// order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }

		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float maxDistance) { RaycastHit h; return Raycast(ray, out h, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		/// <summary>
		/// The trigger setting q is ignored here, so only queriesHitTriggers decides whether
		/// triggers are hit, unlike Unity, which honours the argument.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { return Raycast(ray, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction)); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
	}

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
		// Built-in layers by Unity's numbers; the project's own layer names (its settings are not had)
		// get the free numbers from 8 up, in the order first asked.
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
	}
}
