/*
 * A looping tap hint made of a hand that bobs and a light that pulses. Each is driven by its own
 * coroutine, started in the constructor and stopped in Destroy. Both loops start a fresh tween
 * routine every second without waiting for it. The view stays transparent until the hand loop's
 * first second has passed.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class HandCursor : AppDisplayObjectContainer
	{
		private System.Collections.IEnumerator mHandMotion;
		private System.Collections.IEnumerator mLightMotion;
		private float mHandBaseY;
		private float mOffset;
		private float mForce = 1.0f;
		/// <summary>
		/// One WaitForSeconds instance is reused by both loops on every iteration.
		/// </summary>
		private WaitForSeconds mWaitForOneSecond;

		private MovieClip mLights_mc;
		private MovieClip mHand_mc;

		public HandCursor()
		{
			mWaitForOneSecond = new WaitForSeconds(1.0f);

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			StopMotion();
			base.Destroy();
		}

		public void Hide()
		{
			visible = false;
		}

		public void HideHand()
		{
			mHand_mc.visible = false;
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "HandCursor"));
			mHand_mc = AsMovieClip(mAsset_mc, "hand_mc");
			mHandBaseY = mHand_mc.y;
			mLights_mc = AsMovieClip(mAsset_mc, "light_mc");
			// 最初から表示されているので、アンカー位置合わせでずれて見えないようにする
			alpha = 0;

			StartMotion();
		}

		private void StartMotion()
		{
			mHandMotion = HandMotion();
			mLightMotion = LightMotion();
			UnityUtils.StartCoroutine(mHandMotion);
			UnityUtils.StartCoroutine(mLightMotion);
		}

		private void StopMotion()
		{
			UnityUtils.StopCoroutine(mHandMotion);
			UnityUtils.StopCoroutine(mLightMotion);
		}

		private System.Collections.IEnumerator HandMotion()
		{
			yield return mWaitForOneSecond;
			mHand_mc.y = mHandBaseY + mOffset + 10 * mForce;
			this.alpha = 1f;
			while (true)
			{
				// The press tweens v from 2 to 0 and then from 0 to 2, 0.5 each. With mForce 1,
				// the hand's y goes from base + offset + 20 to base + offset and back, using the
				// full second before the next start.
				UnityUtils.StartCoroutine(
					Routine2.Serial(
						Tween.Create(2, 0, time: 0.5f, easing: Easing.easeInExpo)
							.OnUpdate((v) =>
							{
								mHand_mc.y = mHandBaseY + mOffset + v * 10 * mForce;
							})
							.ToRoutine(),
						Tween.Create(0, 2, time: 0.5f, easing: Easing.easeOutExpo)
							.OnUpdate((v) =>
							{
								mHand_mc.y = mHandBaseY + mOffset + v * 10 * mForce;
							})
							.ToRoutine()
					)
				);
				yield return mWaitForOneSecond;
			}
		}
		private System.Collections.IEnumerator LightMotion()
		{
			mLights_mc.alpha = 0;
			yield return mWaitForOneSecond;
			while (true)
			{
				// Each pulse waits 0.6, resets the scale, then fades alpha from 1 to 0 over 0.8
				// while scaling to 1.3 over 0.4. It ends at 1.4, before the next pulse's reset at
				// 1.6, so pulses do not overlap.
				UnityUtils.StartCoroutine(
					Routine2.Serial(
						Routine2.Wait(0.6f),
						Routine2.Func(() =>
						{
							mLights_mc.scaleX = mLights_mc.scaleY = 1;
						}),
						Routine2.Parallel(
							Tween.Create(1f, 0f, time: 0.8f, easing: Easing.easeOutQuad)
								.OnUpdate((v) =>
								{
									mLights_mc.alpha = v;
								})
								.ToRoutine(),
							Tween.Create(1f, 1.3f, time: 0.4f, easing: Easing.easeOutQuad)
								.OnUpdate((v) =>
								{
									mLights_mc.scaleX = mLights_mc.scaleY = v;
								})
								.ToRoutine()
						)
					)
				);
				yield return mWaitForOneSecond;
			}
		}
	}
}
