/*
 * Shows a "Ready" overlay that fades in with a sound and, after waiting DISPLAY_SECONDS in a
 * coroutine, runs the complete callback once. Destroy stops a pending wait and drops the callback,
 * so a view destroyed early never runs it.
 */
using System;
using System.Collections;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// "Ready" shown over the screen when both players are ready; the complete callback runs once
	/// it has been shown for DISPLAY_SECONDS.
	/// </summary>
	public class ReadyCompletedView : AppDisplayObjectContainer
	{
		private const float DISPLAY_SECONDS = 1.5f;

		private Action mCompleteCallback;
		private Coroutine mTask;

		public ReadyCompletedView(Action completeCallback)
		{
			mCompleteCallback = completeCallback;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "ReadyCompletedView"));
			Layout();
			FadeIn(mAsset_mc, 0.3f);
			AudioManager.PlayAudioEvent("sfx_sys066_s");
			mTask = UnityUtils.StartCoroutine(WaitAndComplete());
		}

		public override void Destroy()
		{
			if (mTask != null) {
				UnityUtils.StopCoroutine(mTask);
				mTask = null;
			}
			mCompleteCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private IEnumerator WaitAndComplete()
		{
			yield return new WaitForSeconds(DISPLAY_SECONDS);
			// Cleared first, so if the callback leads to Destroy, Destroy doesn't try to stop a
			// coroutine that has already finished.
			mTask = null;
			if (mCompleteCallback != null) {
				// The callback is taken and cleared before it runs, so it fires only once even if
				// it destroys this view.
				var callback = mCompleteCallback;
				mCompleteCallback = null;
				callback();
			}
		}
	}
}
