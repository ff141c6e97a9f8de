/*
 * Shows an event coin image loaded asynchronously by coin id and type name, then stretched to a
 * given size. An optional loading indicator is centred on that size. Update stores the size,
 * cancels any load in progress and starts a new coroutine, which draws the material and removes
 * the indicator.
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
	public class EventCoinImageView : AppDisplayObjectContainer
	{
		public EventCoinImageView()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			mSprite_mc.graphics.clear();

			RemoveIndicator();
			StopLoad();

			base.Destroy();
		}

		public void Update(string eventCoinId, string typeName, float resizeWidth, float resizeHeight, bool useIndicator)
		{
			// The size must be stored before AddIndicator runs, because the indicator is centred
			// from these values.
			mResizeWidth = resizeWidth;
			mResizeHeight = resizeHeight;

			// Passing false also removes an indicator left over from an earlier call.
			if (useIndicator) AddIndicator(); else RemoveIndicator();
			StopLoad();
			mLoadRoutine = Load(eventCoinId, typeName);
			UnityUtils.StartCoroutine(mLoadRoutine);
		}

		private IEnumerator Load(string eventCoinId, string typeName)
		{
			mSprite_mc.graphics.clear();

			var request = AssetBundleUtils.LoadEventCoinMaterial(eventCoinId, typeName);
			yield return request;
			var mat = request.GetMaterial();
			DrawSprite(mat);
		}

		private void StopLoad()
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

			AddSprite();
		}

		private void AddSprite()
		{
			mSprite_mc = new Sprite();
			mAsset_mc.addChild(mSprite_mc);
		}

		private void DrawSprite(Material mat)
		{
			mSprite_mc.graphics.clear();

			if (mat != null) UniSWFUtils.DrawMaterial(mat, mSprite_mc);

			// The sprite is scaled to the exact requested size, so the image is stretched rather
			// than clipped. This resize happens even when the material is null.
			mSprite_mc.width = mResizeWidth;
			mSprite_mc.height = mResizeHeight;

			RemoveIndicator();
		}

		private void AddIndicator()
		{
			RemoveIndicator();

			mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			mAsset_mc.addChild(mIndicator_mc);
			// The indicator is centred on the requested area; for example, 120×80 puts it at
			// 60,40.
			mIndicator_mc.x = mResizeWidth * 0.5f;
			mIndicator_mc.y = mResizeHeight * 0.5f;
		}

		private void RemoveIndicator()
		{
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				mAsset_mc.removeChild(mIndicator_mc);
			}
		}

		private float mResizeWidth;
		private float mResizeHeight;

		private System.Collections.IEnumerator mLoadRoutine;
		private ActivityIndicator mIndicator_mc;

		public Sprite mSprite_mc;
	}
}
