/*
 * Shows a pack banner whose material is loaded asynchronously from an asset bundle. Update shows a
 * loading indicator, cancels any load still running and starts a coroutine that loads the material
 * by bundle name and draws it stretched to mSize, removing the indicator when it finishes. The
 * last requested bundle name is kept so that Destroy can pass it to UnloadPackBannerMaterial. The
 * background is sized only once, in the constructor, so SetSize affects only the banner and the
 * indicator placed afterwards.
 */
using UnityEngine;
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class PackBanner : AppDisplayObjectContainer
	{
		private IEnumerator mLoadRoutine;
		private ActivityIndicator mIndicator_mc;
		private pumpkin.display.Sprite mBanner_mc;
		/// <summary>
		/// Default size is 1015 by 245, and the constructor sizes the background from it.
		/// </summary>
		private Vector2 mSize = new Vector2(1015f, 245f);

		private string mBundleName;

		#region Life cycle

		public PackBanner ()
		{
			AddChildren ();
		}
		
		public override void Destroy ()
		{
			mBanner_mc.graphics.clear ();
			RemoveIndicator ();
			StopLoadBanner ();
			// mBundleName is set only once a load has started, so a null name means there is
			// nothing to unload.
			if (mBundleName != null) {
				Assets.AssetBundleUtils.UnloadPackBannerMaterial (mBundleName); //クリアの意思決定はビューに任せる為、モデル(CommonPieceShopLineup)からクリアはしない
			}
			base.Destroy ();
		}
		
		public void SetSize (float width, float height)
		{
			// Only later DrawBanner and AddIndicator calls read this size, and the background
			// keeps the size from construction.
			mSize = new Vector2 (width, height);
		}
		
		#endregion
		
		#region Load behaviour

		public void Update (string bundleName)
		{
			AddIndicator ();
			// Stopping the previous routine first keeps an earlier, slower load from drawing over
			// the newer banner.
			StopLoadBanner ();
			mLoadRoutine = LoadBanner (bundleName);
			UnityUtils.StartCoroutine (mLoadRoutine);
		}
		
		private IEnumerator LoadBanner (string bannerName)
		{
			mBanner_mc.graphics.clear ();
			// The name is recorded before the request completes, so Destroy still unloads a load
			// that is in flight.
			mBundleName = bannerName;
			var request = Assets.AssetBundleUtils.LoadPackBannerMaterial (mBundleName);
			yield return request;
			var mat = request.GetMaterial ();
			// The drawing step runs even when the material is null, so the indicator is always
			// removed once the request yields.
			DrawBanner (mat);
		}
		
		private void StopLoadBanner ()
		{
			if (mLoadRoutine != null) {
				UnityUtils.StopCoroutine (mLoadRoutine);
				mLoadRoutine = null;
			}
		}
		
		#endregion
		
		#region Layout

		private void AddChildren ()
		{
			AddAsset ();
			
			var bg_mc = new BackgroundView (BackgroundStyle.BLACK, 0.1f, true);
			bg_mc.width = mSize.x;
			// The background is 10 units taller than the banner, for example 245 gives 255.
			bg_mc.height = mSize.y + 10;
			mAsset_mc.addChild (bg_mc);
			
			AddBanner ();
		}
		
		private void AddBanner ()
		{
			mBanner_mc = new pumpkin.display.Sprite ();
			mAsset_mc.addChild (mBanner_mc);
		}

		private void DrawBanner (Material mat)
		{
			mBanner_mc.graphics.clear ();
			// With a null material the banner stays empty but is still sized and the indicator is
			// still removed.
			if (mat != null) {
				UniSWFUtils.DrawMaterial (mat, mBanner_mc);
			}
			mBanner_mc.width = mSize.x;
			mBanner_mc.height = mSize.y;
			RemoveIndicator ();
		}

		private void AddIndicator ()
		{
			// Removing any existing indicator first keeps at most one on screen.
			RemoveIndicator ();
			mIndicator_mc = new ActivityIndicator (ActivityIndicatorStyle.LOADING);
			mAsset_mc.addChild (mIndicator_mc);
			// Centred horizontally and placed at 45 percent of the height, so 1015 by 245 puts it
			// at 507.5, 110.25.
			mIndicator_mc.x = mSize.x * 0.5f;
			mIndicator_mc.y = mSize.y * 0.45f;
		}
		
		private void RemoveIndicator ()
		{
			if (mIndicator_mc != null) {
				mIndicator_mc.Destroy ();
				mAsset_mc.removeChild (mIndicator_mc);
				mIndicator_mc = null;
			}
		}

		#endregion
	}
}
