/*
 * Shows the guide that appears over the card from the first gacha. It is built from the FIRST_PLAY
 * clip, fades in on creation and stays centred in the area between the tab and navigation bars.
 * Its OK button calls the close callback, and removing the view is left to the owner.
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
	/// The guide shown over the card got from the first gacha, with the button that closes it.
	/// </summary>
	public class FirstPlayGachaView : AppDisplayObjectContainer
	{
		private Action mCloseCallback;
		private UIShiftDownButton mCloseButton;

		public FirstPlayGachaView(Action closeCallback)
		{
			mCloseCallback = closeCallback;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FIRST_PLAY, "FirstPlayGachaView"));
			mCloseButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "ok_btn"), sender => {
				if (mCloseCallback != null) {
					mCloseCallback();
				}
			});
			Layout();
			// The fade starts as soon as the view is constructed, so there is no separate show
			// call.
			FadeIn(this, 0.3f);
		}

		public override void Destroy()
		{
			mCloseButton.Destroy();
			mCloseCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			// The base layout runs first, and then the asset is centred in the area that excludes
			// the tab and navigation bars.
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}
	}
}
