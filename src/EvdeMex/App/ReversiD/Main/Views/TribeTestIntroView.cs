/*
 * Shows the tribe test intro clip centred in the area outside the tab and nav bars, fades it in
 * over 0.3 seconds, and runs the start callback when its start button is tapped.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The words before the tribe test, and the button starting it.
	/// </summary>
	public class TribeTestIntroView : AppDisplayObjectContainer
	{
		private Action mStartCallback;
		private UIShiftDownButton mStartButton;

		public TribeTestIntroView(Action startCallback)
		{
			mStartCallback = startCallback;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TribeTestIntroView"));
			mStartButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "start_btn"), sender => {
				// A null callback leaves the tap without effect.
				if (mStartCallback != null) {
					mStartCallback();
				}
			});
			Layout();
			FadeIn(mAsset_mc, 0.3f);
		}

		public override void Destroy()
		{
			mStartButton.Destroy();
			mStartCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}
	}
}
