/*
 * Shows an event banner image loaded asynchronously by banner id, with a loading indicator shown
 * until the material arrives. Update cancels any load still running and starts a new coroutine.
 * That coroutine draws the material and can clip it to a requested size. Destroy releases the
 * material of the last banner id that was requested.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System.Collections;
using UnityEngine;
using Sprite = pumpkin.display.Sprite;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class EventBanner : AppDisplayObjectContainer
	{
		public EventBanner()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			mBanner_mc.graphics.clear();

			RemoveIndicator();
			StopLoadBanner();

			if (mBannerId != null) AssetBundleUtils.UnloadEventBannerMaterial(mBannerId);

			base.Destroy();
		}

		/// <summary>
		/// A width or height of 0 means "use the texture's own size on that axis".
		/// </summary>
		public void Update(string bannerId, float width = 0f, float height = 0f)
		{
			mWidth = width;
			mHeight = height;

			AddIndicator();
			// Stopping the previous coroutine keeps an earlier request from drawing over the newer
			// banner.
			StopLoadBanner();
			mLoadRoutine = LoadBanner(bannerId);
			UnityUtils.StartCoroutine(mLoadRoutine);
		}

		private IEnumerator LoadBanner(string bannerId)
		{
			mBanner_mc.graphics.clear();

			// The id is recorded as soon as loading starts, so Destroy unloads it even if the load
			// never finished.
			mBannerId = bannerId;

			var request = AssetBundleUtils.LoadEventBannerMaterial(bannerId);
			yield return request;
			var mat = request.GetMaterial();
			DrawBanner(mat);
		}

		private void StopLoadBanner()
		{
			if (mLoadRoutine != null)
			{
				UnityUtils.StopCoroutine(mLoadRoutine);
				mLoadRoutine = null;
			}
		}

		private void AddChildren()
		{
			AddAsset(null);

			AddBanner();
		}

		private void AddBanner()
		{
			mBanner_mc = new Sprite();
			mAsset_mc.addChild(mBanner_mc);
		}

		private void DrawBanner(Material mat)
		{
			mBanner_mc.graphics.clear();

			if (mat != null) UniSWFUtils.DrawMaterial(mat, mBanner_mc);
			// Each axis falls back separately. For example, width 300, height 0 and a 600×200
			// texture give a 300×200 clip. With both at 0, no clip is set.
			if (mat != null && (mWidth != 0 || mHeight != 0))
			{
				var w = mWidth != 0 ? mWidth : (float)mat.mainTexture.width;
				var h = mHeight != 0 ? mHeight : (float)mat.mainTexture.height;
				mBanner_mc.clipRect = new Rect(0, 0, w, h);
			}

			// The indicator is removed even when the material is null, so a failed load leaves an
			// empty banner.
			RemoveIndicator();
		}

		private void AddIndicator()
		{
			RemoveIndicator();

			mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			mAsset_mc.addChild(mIndicator_mc);
			// Fixed position, not derived from mWidth or mHeight.
			mIndicator_mc.x = 470f;
			mIndicator_mc.y = 90f;
		}

		private void RemoveIndicator()
		{
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				mAsset_mc.removeChild(mIndicator_mc);
			}
		}

		private ActivityIndicator mIndicator_mc;

		public Sprite mBanner_mc;

		private System.Collections.IEnumerator mLoadRoutine;

		//バナーID
		private string mBannerId;

		//リサイズ後の幅
		private float mWidth;

		//リサイズ後の高さ
		private float mHeight;
	}
}
