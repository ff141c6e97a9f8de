/*
 * Moves the camera along its local z axis so that layout elements that request layout keep their
 * projected vertices at or above a screen-height threshold. With no requests, it eases the camera
 * back to its rest location. Update finds an offending vertex, converts its pixel gap into a z
 * step, and applies it through a damped velocity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views {
	public class CameraLayout : MonoBehaviour {
		List<ILayoutElement> targets = null;
		float threshold_zoom = 220.0f;

		Vector3 vec;
		Vector3 trans;
		Camera cam;

		KeyValuePair<Vector3, Vector2> p;
		float diff;

		void Awake() {
			targets = new List<ILayoutElement>();
			// The threshold scales with screen width: at 2048 px wide, 220 becomes 440.
			float magni = Screen.width / 1024.0f;
			this.threshold_zoom *= magni;
			vec = Vector3.zero;
		}

		void Start() {
			cam = CameraWork.Camera;
		}

		void Update() {
			if(targets == null) return;
			if(this.targets.Count == 0) return;
			if(this.cam == null) return;
			if(!this.cam.enabled) return;

			bool isExistReqLayoutAndOutside = this.ExistsReqLayoutAndOutsideViewPort();
			bool isNoneReqLayout = isExistReqLayoutAndOutside == false && this.IsNoReqLayout();

			Vector3 loc = this.cam.transform.localPosition;
			if(isExistReqLayoutAndOutside == true) {
				float y = p.Value.y;
				if(loc == CameraWork.CAMERA_INTER_LOCATION) {
					cam.transform.localPosition = loc + Vector3.forward;
					CameraWork.Instance.BroadcastOnMoveCameraEvent();

					// Nudging one unit forward from the rest location measures pixels per unit of
					// z; diff keeps that value for later frames.
					diff = UnityUtils.WorldToScreen(p.Key, null).y - y;
				}
				
				if(diff == 0) return;
				float d = threshold_zoom - y;
				// Pixels still needed divided by pixels per unit: threshold 220, y 180 and diff 20
				// give a z step of 2.
				float z = d / diff;
				if (float.IsInfinity(z)) z = 0;

				trans.z = z;
				vec += trans;
			}
			else if(isNoneReqLayout == true) {
				vec += (CameraWork.CAMERA_INTER_LOCATION - loc) * 0.1f;
			}
			// The accumulated offset decays by 0.7 each frame, so the motion settles instead of
			// overshooting.
			vec *= 0.7f;

			cam.transform.localPosition = loc + vec;
			CameraWork.Instance.BroadcastOnMoveCameraEvent();
		}

		public void Register(ILayoutElement layoutObj) {
			if(targets == null) return;

			targets.Add(layoutObj);
		}

		public void UnRegister(ILayoutElement layoutObj) {
			if(targets == null) return;

			if(targets.Contains(layoutObj) == true) {
				targets.Remove(layoutObj);
			}
		}

		bool ExistsReqLayoutAndOutsideViewPort() {
			for(int i = 0, n = targets.Count; i < n; i++) {
				ILayoutElement el = targets[i];
				if(el.ReqLayout == true && ExistsOutsideViewPort(el.Vertices3DTo2D) == true) {
					return true;
				}
			}
			return false;
		}

		bool ExistsOutsideViewPort(Dictionary<Vector3, Vector2> dic) {
			foreach(KeyValuePair<Vector3, Vector2> kv in dic) {
				bool isOutside = kv.Value.y < threshold_zoom;
				if(isOutside == true) {
					// Update reads p as the vertex to correct.
					p = kv;
					return true;
				}
			}
			return false;
		}

		bool IsNoReqLayout() {
			for(int i = 0, n = targets.Count; i < n; i++) {
				ILayoutElement el = targets[i];
				if(el.ReqLayout == true) {
					return false;
				}
			}
			return true;
		}
	}
}
