/*
 * Shows why PvP preparation failed and closes the ready flow when the player confirms or presses
 * the hardware back key. The failure view and the back-key registration are created on Appear and
 * removed on both Disappear and Destroy. Removal is guarded by a null check, so it is harmless
 * when both teardown paths run.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PvPReadyFailureViewController : AbstractPvPReadyViewController
	{
		private PvPFailureReason mReason;

		private PvPReadyFailureView mFailureView_mc;

        public PvPReadyFailureViewController(DisplayObjectContainer container, PvPReadyType readyType, PvPFailureReason reason)
            : base(container)
		{
            Content = Content.PVP_READY_FAILED;

			Title = "對戰準備 失敗";

			ReadyType = readyType;

			mReason = reason;
		}

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddFailureView();

            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);

            // Returns the screen sleep timeout to the system setting once preparation has ended in
            // failure.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public override void Disappear(bool animated)
        {
            RemoveFailureView();

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveFailureView();

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Destroy();
        }

		private void AddFailureView()
		{
			RemoveFailureView();

			// The view's single callback and the back key do the same thing, closing the ready
			// flow.
			mFailureView_mc = new PvPReadyFailureView(ReadyType, mReason,
				() =>
				{
					CloseReady();
				}
			);

            mView_mc.addChild(mFailureView_mc);
		}

		private void RemoveFailureView()
		{
			if (mFailureView_mc == null)
			{
				return;
			}

			mFailureView_mc.Destroy();
			mView_mc.removeChild(mFailureView_mc);
			mFailureView_mc = null;
		}

		/// <summary>
		/// The key is ignored unless the shared back-key rule currently allows leaving PvP ready
		/// navigation.
		/// </summary>
		private void OnBackEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!HardKeyBackable.BackablePvPReadyNavigation())
			{
				return;
			}

			CloseReady();
		}
	}
}
