/*
 * Shows a countdown with a number and a progress ring of six parts, ticking once per second on a
 * coroutine. StartCountDown sets the start value, shows it at once and starts or restarts the
 * loop. Every tick lowers Count, clamps it at zero and reports it to the countdown callback. At
 * zero the timeout callback runs and both callbacks are cleared, so neither fires again. The loop
 * ends when Destroy removes the number display.
 */
using System;
using System.Collections;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The second constructor reuses a supplied clip; the first builds its own "CountDown" clip
	/// from the PVP_READY library.
	/// </summary>
	public sealed class CountDownView : AppDisplayObjectContainer
	{
		public int Count { get; private set; }

		const int PROGRESS_TOTAL = 6;

		System.Action mTimeoutCallback;
		Action<int> mCountDownCallback;
		CountDownType mType;
		Routine2 mCountDownTask;
		BitmapText mCount_mc;
		MovieClip mProgress_mc;

		public CountDownView(CountDownType type, Action timeoutCallback, Action<int> countDownCallback)
		{
			mType = type;
			mTimeoutCallback = timeoutCallback;
			mCountDownCallback = countDownCallback;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "CountDown"));
			AddChildren();
			Layout();
		}

		public CountDownView(MovieClip asset, CountDownType type, Action timeoutCallback, Action<int> countDownCallback) : base(asset)
		{
			mType = type;
			mTimeoutCallback = timeoutCallback;
			mCountDownCallback = countDownCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			StopCountDownTask();
			RemoveCount();
			mCountDownCallback = null;
			mTimeoutCallback = null;
			base.Destroy();
		}

		public void StartCountDown(int now)
		{
			// The start value is shown immediately, and the first decrement comes one second
			// later.
			Count = now;
			SetCountDown();
			StartCountDownTask();
		}

		void AddChildren()
		{
			AddCount();
			mProgress_mc = AsMovieClip(mAsset_mc, "progress_mc");
			var base_mc = AsMovieClip(mAsset_mc, "base_mc");
			// The background frame is chosen from the countdown type's numeric value.
			base_mc.gotoAndStop((int)mType);
		}

		void AddCount()
		{
			mCount_mc = new BitmapText(BitmapTextType.COUNTER, TextAlignment.Center, TextBaseline.MIDDLE);
			mAsset_mc.addChild(mCount_mc);
			mCount_mc.y = -3f;
		}

		void RemoveCount()
		{
			if(mCount_mc != null) {
				mCount_mc.Destroy();
				mCount_mc = null;
			}
		}

		void SetCountDown()
		{
			// Clamps at 0, so a start value below zero behaves as an immediate timeout.
			if(Count < 0) {
				Count = 0;
			}
			if(mCountDownCallback != null) {
				mCountDownCallback(Count);
			}
			// Runs the timeout once. Clearing both callbacks keeps later ticks, which keep running
			// while the number display exists, from reporting again.
			if(Count <= 0 && mTimeoutCallback != null) {
				mTimeoutCallback();
				mTimeoutCallback = null;
				mCountDownCallback = null;
			}
			// Callbacks above still run after the number display is gone; only the drawing is
			// skipped.
			if(mCount_mc == null) {
				return;
			}
			var num = Count.ToString();
			mCount_mc.Text = num;
			// Longer numbers are drawn smaller: 3 digits at 0.6, 2 at 0.75, any other length at
			// 0.95. For example, "15" pops from 0.35 up to 0.75 over 0.45 seconds.
			var toScale = num.Length == 3 ? 0.6f : num.Length == 2 ? 0.75f : 0.95f;
			Scale(mCount_mc.Container, toScale - 0.4f);
			ScaleTo(mCount_mc.Container, toScale, 0.45f, 0f, true, "easeOutExpo");
			FadeIn(mCount_mc, 0.1f, 0f);
			AnimateProgress();
		}

		void AnimateProgress()
		{
			var unit = 0.02173913f;
			// Part i fades in with a delay of i units, so the six parts appear one after another
			// from part_1 to part_6.
			for(var i = 1; i <= PROGRESS_TOTAL; i++) {
				var part_mc = AsMovieClip(mProgress_mc, "part_" + i + "_mc");
				FadeIn(part_mc, 0.1f, unit * i, true);
			}
		}

		void StartCountDownTask()
		{
			// Stopping first keeps a restart from running two loops that would each decrement
			// Count.
			StopCountDownTask();
			mCountDownTask = Routine2.Serial(LoopCountDown());
			UnityUtils.StartCoroutine(mCountDownTask);
		}

		void StopCountDownTask()
		{
			if(mCountDownTask != null) {
				UnityUtils.StopCoroutine(mCountDownTask);
				mCountDownTask = null;
			}
		}

		IEnumerator LoopCountDown()
		{
			var wait = new WaitForSeconds(1);
			// The loop ends once RemoveCount has cleared the number display during Destroy.
			while(mCount_mc != null) {
				yield return wait;
				if(mCount_mc == null) {
					StopCountDownTask();
					yield return null;
				}
				Count -= 1;
				SetCountDown();
			}
		}
	}
}
