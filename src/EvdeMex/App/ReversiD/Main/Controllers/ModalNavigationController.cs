/*
 * Base controller for modal navigation stacks. It tracks open modals in shared static state so
 * that only the most recently opened one answers the Android back key. Appearing disconnects PvP,
 * pushes a top controller from CreateTopViewController when the stack is empty, and registers
 * IsConnectablePvPServer with PvPReadyHelper. Destroy unregisters that function and reconnects PvP
 * if the constructor flag asked for it. Subclasses supply the top controller and may add the close
 * button.
 */
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ModalNavigationController : AppNavigationController, IModalDismissable
	{
		/// <summary>
		/// Counter shared by all instances that only ever increases. Ids therefore start at 1, and
		/// 0 in mModalId marks a destroyed modal.
		/// </summary>
		private static int mTotalModal = 0;
		/// <summary>
		/// Ids of modals not yet destroyed, in the order they were opened; the last entry is the
		/// newest open modal.
		/// </summary>
		private static readonly List<int> mOpenModalIds = new List<int>();

		private int mModalId;
		private bool mConnectLiveServerOnDestroy;

		private BackgroundView mBg_mc;
		private ModalCloseButton mClose_btn;

		public ModalNavigationController(DisplayObjectContainer container, bool connectLiveServerOnDestroy) : base(container)
		{
			mTotalModal++;
			mModalId = mTotalModal;
			mOpenModalIds.Add(mModalId);

			mConnectLiveServerOnDestroy = connectLiveServerOnDestroy;
		}

		public override string Title
		{
			get
			{
				return base.Title;
            }
			set
			{
				base.Title = value;

				if (mClose_btn != null)
				{
					// Re-evaluated on each title change so the button's Backable flag stays the
					// inverse of IsTop.
					mClose_btn.Backable = !IsTop;
				}
			}
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			DisconnectPvP();

			if (IsEmptyViewController)
			{
				AppViewController destinationViewController = CreateTopViewController(destinationContent);
				if (destinationViewController != null)
				{
					PushViewController(destinationViewController, destinationContent, navigationOptions);
				}
			}

			if (animated)
			{
				NavigationBar.Animate();
			}

			EnabledBackHardKey(true);

			PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
		}

		public override void Disappear(bool animated)
		{
			RemoveCloseButton();

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// The id guard keeps a second Destroy from touching the open list twice.
			if (mModalId > 0)
			{
				mOpenModalIds.Remove(mModalId);
				mModalId = 0;
			}

  			RemoveCloseButton();

			base.Destroy();

			PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);

			if (mConnectLiveServerOnDestroy)
			{
				ConnectPvP();
			}
		}

		public override bool BackableByAndroidBackButton()
		{
			// Example: opening modals 1 and 2 gives [1, 2], and only modal 2 passes. Destroying 2
			// leaves [1], so modal 1 handles back again. A locked stage, an open alert or an
			// existing web view also blocks the key.
			return mOpenModalIds.Count > 0 && mOpenModalIds[mOpenModalIds.Count - 1] == mModalId && !ApplicationUtils.LockedStage(mContainer_mc.stage) && !MainSceneHelper.ExistedAlert && !WebViewController.Existed;
		}

		// INTERFACE CALLBACK

		public void DismissModal()
		{
			Dismiss();
		}

		// HANDLE PRIVATE API

		protected virtual AppViewController CreateTopViewController(Content destinationContent)
		{
			return null;
		}

		protected virtual void Dismiss()
		{
			// If the current controller is not IModalDismissable, Dismiss does nothing; subclasses
			// may override it.
			if (CurrentViewController is IModalDismissable)
			{
				(CurrentViewController as IModalDismissable).DismissModal();
			}
		}

		protected override void LoadView()
		{
			base.LoadView();

			mBg_mc = new BackgroundView();
			// Index 0 keeps the background behind all other view content.
			mView_mc.addChildAt(mBg_mc, 0);
		}

		// HANDLE FUNCTION

		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!BackableByAndroidBackButton())
			{
				return;
			}

			if (IsTop)
			{
				Dismiss();
			}
			else
			{
				PopViewController();
			}
		}

		protected bool IsConnectablePvPServer()
		{
			// Always returns false; this is the function registered with PvPReadyHelper while the
			// modal is open.
			return false;
		}

		protected void AddCloseButton()
		{
			// The first delegate dismisses the modal, and the second pops one controller.
			mClose_btn = new ModalCloseButton(delegate () { Dismiss(); }, delegate () { PopViewController() ; });
			mView_mc.addChild(mClose_btn);
		}

		private void RemoveCloseButton()
		{
			if (mClose_btn != null)
			{
				mClose_btn.Destroy();
				mView_mc.removeChild(mClose_btn);
				mClose_btn = null;
			}
		}
	}
}
