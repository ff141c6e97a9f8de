using System;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Shown while an opponent is searched for: a countdown that calls the timeout callback when it
	/// reaches zero, a cancel button, and hints under it.
	/// </summary>
	public class SearchMatchingView : AppDisplayObjectContainer
	{
		Action mTimeoutCallback;
		Action mCancelCallback;
		CountDownView mCountDown_mc;
		HintPalletView mHint_mc;
		UIShiftDownButton mCancelButton;

		public SearchMatchingView(Action timeoutCallback, Action cancelCallback)
			: this("SearchMatchingView", timeoutCallback, cancelCallback)
		{
		}

		/// <summary>
		/// The same view drawn with another asset of the PvP ready SWF.
		/// </summary>
		protected SearchMatchingView(string linkageName, Action timeoutCallback, Action cancelCallback)
		{
			mTimeoutCallback = timeoutCallback;
			mCancelCallback = cancelCallback;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, linkageName));
			AddChildren();
			Layout();
		}

		/// <summary>
		/// Seconds left of the countdown.
		/// </summary>
		public int Count
		{
			get { return mCountDown_mc == null ? 0 : mCountDown_mc.Count; }
		}

		public override void Destroy()
		{
			if(mCountDown_mc != null) {
				mCountDown_mc.Destroy();
				mCountDown_mc = null;
			}
			if(mHint_mc != null) {
				mHint_mc.Destroy();
				mHint_mc = null;
			}
			if(mCancelButton != null) {
				mCancelButton.Destroy();
				mCancelButton = null;
			}
			mTimeoutCallback = null;
			mCancelCallback = null;
			base.Destroy();
		}

		public void StartCountDown(int seconds)
		{
			mCountDown_mc.StartCountDown(seconds);
		}

		/// <summary>
		/// Shows the hints of the given kind, fromBottom above the bottom of the stage.
		/// </summary>
		public void StartHint(HintType type, float fromBottom)
		{
			if(mHint_mc != null) {
				mHint_mc.Destroy();
			}
			mHint_mc = new HintPalletView(type, fromBottom);
			mHint_mc.ShowAt((string)null, this);
		}

		protected override void Layout()
		{
			base.Layout();
			x = LayoutUtils.STAGE_W / 2f;
			y = LayoutUtils.STAGE_H / 2f;
		}

		void AddChildren()
		{
			mCountDown_mc = new CountDownView(CountDownType.NORMAL, () => {
				if(mTimeoutCallback != null) {
					mTimeoutCallback();
				}
			}, null);
			mAsset_mc.addChild(mCountDown_mc);

			var cancel_mc = AsMovieClip(mAsset_mc, "cancel_btn");
			mCancelButton = new UIShiftDownButton(cancel_mc, sender => {
				if(mCancelCallback != null) {
					mCancelCallback();
				}
			});
		}
	}
}
