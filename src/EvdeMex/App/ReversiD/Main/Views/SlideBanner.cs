using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Banners of the given image URLs, all of one size, shown one at a time: every
	/// INTERVAL_SECONDS the next one slides in from the right. The images come from ImageStore
	/// once Load is called; a spinner shows until each has arrived.
	/// </summary>
	public class SlideBanner : AppDisplayObjectContainer
	{
		private const float INTERVAL_SECONDS = 5f;
		private const float SLIDE_SECONDS = 0.4f;

		private List<Banner> mBanners = new List<Banner>();
		private Vector2 mSize;
		private int mCurrentIndex;
		private Coroutine mSlideTask;
		private bool mListening;

		public SlideBanner(List<string> bannerURLs, Vector2 size)
		{
			mSize = size;
			AddAsset(null);
			foreach (var url in bannerURLs) {
				var banner = new Banner(url, size.x, size.y, Color.white);
				banner.visible = mBanners.Count == 0;
				mAsset_mc.addChild(banner);
				mBanners.Add(banner);
			}
		}

		public override void Destroy()
		{
			if (mSlideTask != null) {
				UnityUtils.StopCoroutine(mSlideTask);
				mSlideTask = null;
			}
			if (mListening) {
				ImageStore.Instance.ImageStoreEvent -= OnImageStore;
				mListening = false;
			}
			foreach (var banner in mBanners) {
				banner.Destroy();
			}
			mBanners.Clear();
			base.Destroy();
		}

		/// <summary>
		/// Asks ImageStore for the images (a spinner at x, y of each banner until its image is
		/// there) and starts sliding when there is more than one.
		/// </summary>
		public void Load(float indicatorX, float indicatorY)
		{
			if (!mListening) {
				ImageStore.Instance.ImageStoreEvent += OnImageStore;
				mListening = true;
			}
			foreach (var banner in mBanners) {
				banner.ShowIndicator(indicatorX, indicatorY);
				var material = ImageStore.Instance.GetImage(banner.BannerURL);
				if (material != null) {
					SetMaterial(banner, material);
				}
			}
			if (mBanners.Count > 1 && mSlideTask == null) {
				mSlideTask = UnityUtils.StartCoroutine(SlideLoop());
			}
		}

		private void OnImageStore(object sender, ImageStoreEventArgs args)
		{
			foreach (var banner in mBanners) {
				if (banner.BannerURL == args.Url && args.Mat != null) {
					SetMaterial(banner, args.Mat);
				}
			}
		}

		private void SetMaterial(Banner banner, Material material)
		{
			banner.SetMaterial(material);
			banner.SetImageSize(mSize.x, mSize.y);
		}

		private IEnumerator SlideLoop()
		{
			var wait = new WaitForSeconds(INTERVAL_SECONDS);
			while (mBanners.Count > 1) {
				yield return wait;
				var current = mBanners[mCurrentIndex];
				mCurrentIndex = (mCurrentIndex + 1) % mBanners.Count;
				var next = mBanners[mCurrentIndex];
				next.x = mSize.x;
				next.visible = true;
				MoveTo(next, 0f, next.y, SLIDE_SECONDS, 0f, true);
				MoveTo(current, -mSize.x, current.y, SLIDE_SECONDS, 0f, true).OnComplete(() => {
					current.visible = false;
					current.x = 0f;
				});
			}
		}
	}
}
