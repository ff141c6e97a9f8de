/*
 * Shows a full-width download progress bar at the bottom of the stage. Callers set Progress as a
 * target value, and a per-frame Update eases the bar's scaleX toward it. Once the bar reaches 1, a
 * completion clip fades in and blinks. After that, onCompleteEnd is invoked half a second later.
 * ShowAt must be called before anything animates, because it attaches the frame listeners.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.utils;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class DownloadBarView : AppDisplayObjectContainer, IProgressView
	{
		public DownloadBarView(Action<IProgressView> onCompleteEnd = null) : base(null)
		{
			AddChildren();
			Layout();

			// This only sets the easing target; the bar's scaleX starts at whatever the asset
			// holds.
			Progress = 0.001f;
			if (onCompleteEnd != null) this.onCompleteEnd = onCompleteEnd;
			_isCompleted = false;
		}

		public Action<IProgressView> onCompleteEnd { get; set; }

		public override void Destroy()
		{
			if (mTarget_mc != null)
			{
				mTarget_mc.removeChild(this);
				mTarget_mc = null;
			}

			mNowDownloadingMc_mc.removeAllEventListeners(CEvent.ENTER_FRAME);

			base.Destroy();
		}

		public void ShowAt(DisplayObjectContainer target_mc)
		{
			mTarget_mc = target_mc;
			mTarget_mc.addChild(this);

			float to = 0;
			float radiun = 0;

			// Pulses the "downloading" clip's alpha as |sin|, stepping 0.1 radians per frame,
			// which is one full fade cycle about every 31 frames.
			mNowDownloadingMc_mc.addEventListener(CEvent.ENTER_FRAME, (e) =>
			{
				radiun += 0.1f;
				to = Mathf.Abs(Mathf.Sin(radiun));

				mNowDownloadingMc_mc.alpha = to;
			}
			);

			mNowDownloadingMc_mc.addEventListener(CEvent.ENTER_FRAME, Update);
		}

		public float Progress
		{
			// The getter reports the displayed scale, while the setter stores only the target, so
			// reading back a value just set may return something smaller.
			get { return mProgressBar_mc.scaleX; }
			set
			{
				_progress = value;
			}
		}

		protected override void Layout()
		{
			base.Layout();

			LayoutUtils.FitToStageWidth(mAsset_mc);
			// Pins the bar to the bottom edge: its top sits one asset height above the stage
			// height.
			y = LayoutUtils.STAGE_H - mAsset_mc.height;
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT, "DownLoadBarView"));

			mProgressBar_mc = AsMovieClip(mAsset_mc, "progressBarMc");
			mNowDownloadingMc_mc = AsMovieClip(mAsset_mc, "nowDownloadingMc");
			mCompleteMc_mc = AsMovieClip(mAsset_mc, "completeMc");
		}

		private void ShowComplete()
		{
			_isCompleted = true;

			// This removes both the pulse and Update listeners, which stops any further progress
			// easing.
			mNowDownloadingMc_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
			mNowDownloadingMc_mc.visible = false;
			mProgressBar_mc.visible = false;
			var param = new GenericCollection();
			param.Add("alpha", 1);
			param.Add("transition", "easeOutSine");
			param.Add("time", 0.4f);
			Tweener
				.addTween(mCompleteMc_mc, param)
				.OnStartWithTarget((target) =>
				{
					target.visible = true;
					target.alpha = 0f;
				})
				.OnCompleteWithTarget((target) =>
				{
					// The frame counts scale with Application.targetFrameRate. At 60 fps, maxCount
					// is 12 and threshold is 2, giving toggles at counts 0, 2, … 10. At 30 fps,
					// they are 6 and 1. Either way the clip toggles six times and ends visible.
					var cnt = 0;
					//点滅回数	12回/60 = 0.2
					var maxCount = Mathf.RoundToInt(12f / ((float)(60f / Application.targetFrameRate)));
					//点滅周期	0.1/60 = 2回切り替える
					var threshold = Mathf.RoundToInt(2f / ((float)(60f / Application.targetFrameRate)));
					target.addEventListener(CEvent.ENTER_FRAME, (_ev) =>
					{
						if (cnt < maxCount && cnt % threshold == 0)
						{
							target.visible = !target.visible;
						}

						if (maxCount == cnt)
						{
							if (onCompleteEnd != null) UnityUtils.StartCoroutine(DelayEnd(onCompleteEnd));

							target.removeAllEventListeners(CEvent.ENTER_FRAME);
						}
						cnt++;
					}
					);
				}
				);
		}

		private IEnumerator DelayEnd(Action<IProgressView> callback)
		{
			yield return new WaitForSeconds(0.5f);
			callback(this);
		}

		private void Update(CEvent e)
		{
			if (Mathf.Abs(Progress - 1) > 0.001f)
			{
				// Each frame closes 10% of the remaining gap; for example, 0.2 toward 1 becomes
				// 0.28. The gap shrinks geometrically until it falls within 0.001 of 1.
				if (Progress < _progress) mProgressBar_mc.scaleX += ((_progress - Progress) * 0.1f);
			}
			else if (!_isCompleted)
			{
				ShowComplete();
			}
		}

		protected DisplayObjectContainer mTarget_mc;

		private MovieClip mProgressBar_mc;
		private MovieClip mNowDownloadingMc_mc;
		private MovieClip mCompleteMc_mc;

		private bool _isCompleted;

		private float _progress;
	}
}
