/*
 * Shows a list of banners one at a time inside one container and, when there are two or more,
 * cycles them on a coroutine. The constructor builds one BannerView per model and leaves only the
 * first visible. SlideLoop then, every interval, slides the next view in from the right while the
 * current one slides out to the left. Destroy stops that coroutine before destroying the views it
 * moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The banners of the list, one at a time, the next sliding in from the right every
	/// interval seconds; a tap on a banner reports it.
	/// </summary>
	public class SlideBannerView : AppDisplayObjectContainer
	{
		private const float SLIDE_SECONDS = 0.4f;

		/// <summary>
		/// Views in the order of the given list; mCurrentIndex indexes the one on screen.
		/// </summary>
		private List<BannerView> mBanners = new List<BannerView>();
		private Vector2 mSize;
		private float mInterval;
		private int mCurrentIndex;
		private Coroutine mSlideTask;

		public SlideBannerView(List<IBanner> banners, Vector2 size, float interval, Action<IBanner> selectCallback)
		{
			mSize = size;
			mInterval = interval;
			AddAsset(null);
			if (banners != null) {
				foreach (var banner in banners) {
					var view = new BannerView(size, selectCallback);
					view.Update(banner);
					view.visible = mBanners.Count == 0;
					mAsset_mc.addChild(view);
					mBanners.Add(view);
				}
			}
			// A single banner or none has nothing to cycle, so no coroutine is started and
			// mSlideTask stays null.
			if (mBanners.Count > 1) {
				mSlideTask = UnityUtils.StartCoroutine(SlideLoop());
			}
		}

		public override void Destroy()
		{
			if (mSlideTask != null) {
				UnityUtils.StopCoroutine(mSlideTask);
				mSlideTask = null;
			}
			foreach (var view in mBanners) {
				view.Destroy();
			}
			mBanners.Clear();
			base.Destroy();
		}

		private IEnumerator SlideLoop()
		{
			var wait = new WaitForSeconds(mInterval);
			while (mBanners.Count > 1) {
				yield return wait;
				var current = mBanners[mCurrentIndex];
				// Wraps past the end: with three banners, index 2 becomes (2 + 1) % 3 = 0.
				mCurrentIndex = (mCurrentIndex + 1) % mBanners.Count;
				var next = mBanners[mCurrentIndex];
				// The incoming view starts one banner width to the right and is tweened to x 0
				// over SLIDE_SECONDS.
				next.x = mSize.x;
				next.visible = true;
				MoveTo(next, 0f, next.y, SLIDE_SECONDS, 0f, true);
				// Once off screen the old view is hidden and put back at x 0, so it can later be
				// placed again at the right edge.
				MoveTo(current, -mSize.x, current.y, SLIDE_SECONDS, 0f, true).OnComplete(() => {
					current.visible = false;
					current.x = 0f;
				});
			}
		}
	}
}
