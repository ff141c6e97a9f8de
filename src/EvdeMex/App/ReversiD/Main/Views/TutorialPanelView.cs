/*
 * Shows a darkened background at once and a tutorial panel that fades in after the given delay,
 * with the clip's frame chosen by the status bit. The OK callback runs at most once. Destroy
 * cancels the fade before it tears down the button and the background.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The panel explaining what a tutorial step opened (its frame is the step's value), shown
	/// after the delay over a darkened screen; its OK button calls back.
	/// </summary>
	public class TutorialPanelView : AppDisplayObjectContainer
	{
		private TutorialStatusBit mStatusBit;
		private Action mOkCallback;
		private BackgroundView mBg_mc;
		private UIShiftDownButton mOkButton;

		public TutorialPanelView(TutorialStatusBit statusBit, float delay, Action okCallback)
		{
			mStatusBit = statusBit;
			mOkCallback = okCallback;

			mBg_mc = new BackgroundView(BackgroundStyle.BLACK, 0.6f, true);
			addChild(mBg_mc);
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, "TutorialPanelView"));
			// The enum value itself is used as the frame number, so the frames of the clip must
			// follow TutorialStatusBit's values.
			AssetAsMovieClip.gotoAndStop((int)mStatusBit);
			mOkButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "ok_btn"), sender => {
				if (mOkCallback != null) {
					// The field is cleared before the call, so a second tap does not run the
					// callback again.
					var callback = mOkCallback;
					mOkCallback = null;
					callback();
				}
			});
			Layout();

			// Hidden first, so nothing shows during the delay before the fade starts.
			mAsset_mc.visible = false;
			FadeIn(mAsset_mc, 0.3f, delay);
		}

		public override void Destroy()
		{
			// Removes the pending fade so that it does not act on the asset after destruction.
			RemoveTweens(mAsset_mc);
			mOkButton.Destroy();
			mBg_mc.Destroy();
			mOkCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}
	}
}
