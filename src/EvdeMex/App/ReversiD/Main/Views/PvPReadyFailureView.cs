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
	/// Why the battle against a player could not be set up (its message is the reason's frame)
	/// and the button closing the ready screens.
	/// </summary>
	public class PvPReadyFailureView : AppDisplayObjectContainer
	{
		private PvPReadyType mReadyType;
		private PvPFailureReason mReason;
		private Action mCloseCallback;
		private UIShiftDownButton mCloseButton;

		public PvPReadyFailureView(PvPReadyType readyType, PvPFailureReason reason, Action closeCallback)
		{
			mReadyType = readyType;
			mReason = reason;
			mCloseCallback = closeCallback;
			AddChildren();
			Layout();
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
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "PvPReadyFailureView"));
			// The message's frames are the reasons' values (UNKNOWN is 1).
			var message_mc = AsMovieClip(mAsset_mc, "message_mc");
			message_mc.gotoAndStop((int)mReason);
			mCloseButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "close_btn"), sender => {
				if (mCloseCallback != null) {
					mCloseCallback();
				}
			});
		}
	}
}
