/*
 * Static fade clock shared by card thumbnails. One coroutine repeatedly ramps CurrentAlpha from 0
 * to 1, holds it, ramps it back to 0, and increments Count after each cycle. Every reader
 * therefore sees the same alpha and fades in step. Start does nothing while the coroutine is
 * running, and Stop resets the alpha, direction and count to 0.
 */
using System.Collections;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main
{
	public static class CardThumbnailAnimationSync
	{
		public static bool IsAnimating
		{
			get { return mAnimationTask != null; }
		}
		public static float CurrentAlpha {get; private set;}
		public static int CurrentFadeDirection {get; private set;}
		public static int Count {get; private set;}
		
		#region Animation
		public static void Start()
		{
			if (mAnimationTask != null)
			{
				return;
			}
			mAnimationTask = Routine2.Serial(Animation_1());
			UnityUtils.StartCoroutine(mAnimationTask);
		}
		
		public static void Stop()
		{
			UnityUtils.StopCoroutine(mAnimationTask);
			mAnimationTask = null;
			Count = 0;
			CurrentAlpha = 0.0f;
			CurrentFadeDirection = 0;
		}
		
		private static IEnumerator Animation_1()
		{
			WaitForSeconds wait_1 = new WaitForSeconds(0.1f);
			WaitForSeconds wait_2 = new WaitForSeconds(1.5f);
			WaitForSeconds wait_3 = new WaitForSeconds(0.1f);
			while (true)
			{
				yield return wait_1;
				// Fade-In
				CurrentAlpha = 0.0f;
				CurrentFadeDirection = 1;
				// With steps of 0.3 per frame, alpha goes 0.3, 0.6, 0.9, 1.2, which takes four
				// frames. The next line then clamps it back to exactly 1.0.
				while (CurrentAlpha <= 1.0f)
				{
					CurrentAlpha += 0.3f;
					yield return null;
				}
				CurrentAlpha = 1.0f;
				yield return wait_2;
				// Fade-Out
				CurrentFadeDirection = -1;
				// The fade-out mirrors the fade-in: 0.7, 0.4, 0.1, −0.2 over four frames, then the
				// value is clamped to 0. CurrentFadeDirection is −1 during the fade-out.
				while (CurrentAlpha >= 0.0f)
				{
					CurrentAlpha -= 0.3f;
					yield return null;
				}
				CurrentAlpha = 0.0f;
				yield return wait_3;
				Count++;
			}
		}
		#endregion
		
		#region Privates
		private static Routine2 mAnimationTask;
		#endregion
	}
}
