/*
 * Sets a perspective camera's field of view and vertical position so a world mesh lines up with a
 * UGUI canvas on screen. It measures the canvas height in screen pixels, turns the mesh height and
 * camera distance into an angle, and scales that angle by screen height over canvas height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	/// <summary>
	/// UGUIのCanvasに合わせてカメラのFOV値をFitさせるためのスクリプト
	/// </summary>
	[ExecuteInEditMode]
	public class CameraFieldOfViewFitter : MonoBehaviour
	{
		/// <summary>UGUIのカメラ</summary>
		[SerializeField]	private Camera		m_CanvasCamera;
		/// <summary>CanvasのRectTransform</summary>
		[SerializeField]	private RectTransform	m_CanvasRect;
		/// <summary>WorldについているMesh</summary>
		[SerializeField]	private MeshFilter		m_WorldMesh;
		
		
		private Camera		m_Camera;
		private Transform	m_CameraTf;
		
		
		private void Awake ()
		{
			m_Camera = GetComponent<Camera> ();
			m_CameraTf = transform;
		}
		
		
		private IEnumerator Start ()
		{
			// Waits one frame, so the canvas corners are read after the first frame's updates.
			yield return null;
			
			UpdateCamera ();
		}
		
		
		private void UpdateCamera ()
		{
			if (m_CanvasCamera == null || m_CanvasRect == null || m_WorldMesh == null) {
				return;
			}

			var v2 = new Vector3[4];
			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0
			// and 2 are opposite corners.
			m_CanvasRect.GetWorldCorners (v2);

			var tlUGUI = m_CanvasCamera.WorldToScreenPoint (v2[0]);
			var brUGUI = m_CanvasCamera.WorldToScreenPoint (v2[2]);
			
			var uguiH = Mathf.Abs (brUGUI.y - tlUGUI.y);

			// A canvas under one pixel tall is skipped, which also avoids dividing by zero.
			if (uguiH < 1) {
				return;
			}

			// Example: a 1920 px screen with a 960 px canvas gives ratio 2.
			var ratio = Screen.height / uguiH;
			
			var v3 = m_WorldMesh.sharedMesh.vertices;
			// The mesh height is taken from its first two vertices.
			var h  = Mathf.Abs (v3[1].y - v3[0].y);
			
			// The arc-tangent of the height over the camera distance is taken and the result
			// converted to degrees, then scaled by the ratio of screen height to canvas
			// height.
			var radian = Mathf.Atan (h / Mathf.Abs (m_CameraTf.localPosition.z));
			var angle  = radian * 57.29578f;
			// Example: h=1 at distance 1 gives 45 degrees, and ratio 2 makes the field of view 90.
			var fov    = angle * ratio;
			m_Camera.fieldOfView = fov;
			
			var v = Vector3.Lerp (tlUGUI, brUGUI, 0.5f);
			// A screen z equal to the camera's distance puts the point on the mesh plane.
			v.z = -m_CameraTf.localPosition.z;
			var p = m_Camera.ScreenToWorldPoint (v);

			var l = m_CameraTf.InverseTransformPoint (p);
			var lp = m_CameraTf.localPosition;
			// Sets the camera's local y to the negated vertical offset of the canvas centre as
			// seen from the camera.
			lp.y = -l.y;
			m_CameraTf.localPosition = lp;
		}
	}
}
