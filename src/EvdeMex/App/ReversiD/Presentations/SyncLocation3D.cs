/*
 * Moves this GameObject so it stays over a display object. The object's position plus Offset is
 * turned into global screen coordinates, then into world space through the particle overlay
 * camera. The camera is read only once, in Start, so a camera created later is not picked up.
 */
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Presentations
{
	public class SyncLocation3D : MonoBehaviour
	{
		public DisplayObject Target { get; set; }
		public Vector2 Offset;
		private Camera cam;
		private Transform myTrans;
		private Vector2 curScreen;

		protected void Start()
		{
			cam = OverlayParticlesCamera.OVLParticleCam;
			myTrans = transform;
			Reset();
			Sync();
		}

		protected void OnEnable()
		{
			Reset();
			Sync();
		}

		protected void Update()
		{
			Sync();
		}

		private void Sync()
		{
			if (Target == null)
			{
				return;
			}
			if (Target.parent == null)
			{
				return;
			}
			if (cam == null)
			{
				return;
			}
			// localToGlobal is called on the parent because x and y are in the parent's coordinate
			// space, which is why an object without a parent is skipped.
			var globalLe = Target.parent.localToGlobal(new Vector2(Target.x + Offset.x, Target.y + Offset.y));
			if (globalLe.y != curScreen.y || globalLe.x != curScreen.x)
			{
				curScreen = globalLe;
				myTrans.position = UnityUtils.ScreenToWorld(globalLe, cam);
			}
		}

		private void Reset()
		{
			curScreen = Vector2.zero;
		}
	}
}
