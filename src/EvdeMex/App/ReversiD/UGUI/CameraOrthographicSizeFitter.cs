/*
 * Sets an orthographic camera's size and vertical position from the ratio of a world mesh's height
 * to a canvas's world height, once at Start.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	[ExecuteInEditMode]
	public class CameraOrthographicSizeFitter : MonoBehaviour
	{
		[SerializeField] private RectTransform	m_CanvasRect;
		[SerializeField] private MeshFilter		m_WorldMesh;
		
		
		private Camera		m_Camera;
		private Transform	m_CameraTf;
		
		
		private void Awake ()
		{
			m_Camera   = GetComponent<Camera> ();
			m_CameraTf = m_Camera.transform;
		}
		
		
		private void Start ()
		{
			UpdateCamera ();
		}
		
		
		private void UpdateCamera ()
		{
			if (m_CanvasRect == null || m_WorldMesh == null) {
				return;
			}

			var v2 = new Vector3[4];
			m_CanvasRect.GetWorldCorners (v2);

			// Corner 2 is top-right and corner 0 bottom-left, so this is the canvas height in
			// world units.
			var wUGUI = Mathf.Abs (v2[2].y - v2[0].y);
			
			var v3 = m_WorldMesh.sharedMesh.vertices;
			var h  = Mathf.Abs (v3[1].y - v3[0].y);

			var t  = h / wUGUI;
			// Example: mesh height 10 and canvas height 5 give size 2.
			m_Camera.orthographicSize = t;
			
			var v = Vector3.Lerp (v2[2], v2[0], 0.5f);
			var lp = m_CameraTf.localPosition;
			// The canvas centre's y is scaled by the same ratio and negated.
			lp.y = -v.y * t;
			m_CameraTf.localPosition = lp;
		}
	}
}
