/*
 * Holds the camera that renders particle GameObjects over the UI and places those objects at
 * screen positions. Awake publishes the camera through a static property, so this component must
 * be alive before the placement methods run. One overload places a GameObject once at a screen
 * point; the other attaches SyncLocation3D so the object keeps following a display object.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Presentations
{
	//---------------------------------
	// ParticleSystemを表示するカメラ
	//---------------------------------
	public class OverlayParticlesCamera : MonoBehaviour
	{
		public static Camera OVLParticleCam { get; private set; }
		public static float LastCreatedTime { get; private set; }

		private void Awake()
		{
			OVLParticleCam = gameObject.GetComponent<Camera>();
		}

		private void OnDestroy()
		{
			OVLParticleCam = null;
		}

		public static GameObject AddGameObject(GameObject go, Vector2 screenLoc)
		{
			LastCreatedTime = Time.time;
			SetGoLocation(go, screenLoc);
			UnityUtils.SetLayer(go, 16);
			return go;
		}

		public static GameObject AddGameObject(GameObject go, DisplayObject target)
		{
			var sync = go.AddComponent<SyncLocation3D>();
			sync.Target = target;
			UnityUtils.SetLayer(go, 16);
			return go;
		}

		public static void SetGoLocation(GameObject go, Vector2 screenLoc)
		{
			Vector3 v3 = UnityUtils.ScreenToWorld(screenLoc, OVLParticleCam);
			go.transform.position = v3;
		}
		public static IEnumerator Enabled(bool enabled)
		{
			OVLParticleCam.enabled = enabled;
			yield return null;
		}
	}
}
