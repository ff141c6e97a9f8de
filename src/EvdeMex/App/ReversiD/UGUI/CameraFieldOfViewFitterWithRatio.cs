/*
 * Widens the camera's field of view on screens narrower than a reference aspect ratio, measured
 * from the field of view the camera had at Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	/// <summary>
	/// 画面のアスペクト比に合わせてカメラのFOV値を調整するためのスクリプト
	/// </summary>
	public class CameraFieldOfViewFitterWithRatio : MonoBehaviour
	{
		[SerializeField]
		private float	m_ReferenceAspectRatio;
		
		
		private Camera	m_Camera;
		private float	m_StartFOV;
		
		
		private void Awake ()
		{
			m_Camera = GetComponent<Camera> ();
			m_StartFOV = m_Camera.fieldOfView;
		}
		
		
		private IEnumerator Start ()
		{
			yield return null;
			
			UpdateCamera ();
		}
		
		
		private void UpdateCamera ()
		{
			// Zero or a negative reference turns the adjustment off.
			if (m_ReferenceAspectRatio <= 0) {
				return;
			}
			
			var ratio = (float)Screen.width / (float)Screen.height;
			if (0 < ratio && ratio < m_ReferenceAspectRatio) {
				
				var lr = ratio / m_ReferenceAspectRatio;
				// Example: reference 0.75, screen 0.5625, lr 0.75, so a 60 degree start becomes 80
				// degrees.
				m_Camera.fieldOfView = m_StartFOV / lr;
				
			} else {
				
				m_Camera.fieldOfView = m_StartFOV;
				
			}
		}
	}
}
