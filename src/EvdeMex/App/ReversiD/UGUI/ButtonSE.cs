/*
 * Plays a sound effect whenever the Button on the same object is clicked, using the configured
 * event name or a default one.
 */
using UnityEngine;
using UnityEngine.UI;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.UGUI
{
	[RequireComponent(typeof(Button))]
	public class ButtonSE : MonoBehaviour
	{
		public string	seClick;
		
		private bool	m_IsSetupped;


		private static readonly string	SE_CLICK_DEFAULT = "sfx_sys002";


		private void Start ()
		{
			Setup ();
		}
		
		public void Setup ()
		{
			// Guards against adding the click listener twice when Setup is called by hand before
			// Start.
			if (m_IsSetupped) {
				return;
			}
			
			var btn = GetComponent<Button> ();
			btn.onClick.AddListener (OnClick);
			
			m_IsSetupped = true;
		}
	
		
		private void OnClick ()
		{
			// Null or empty falls back to the default event name.
			var se = !string.IsNullOrEmpty (seClick) ? seClick : SE_CLICK_DEFAULT;
			AudioManager.PlayAudioEvent (se);
		}
	}
}
