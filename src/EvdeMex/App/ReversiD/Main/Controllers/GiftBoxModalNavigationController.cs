/*
 * Shows the gift box as a modal on the modal camera layer and routes every way of closing it into
 * one teardown. Create builds the controller with a wrapped callback, shows it and sets the static
 * Presented flag. The gift box view's own close action and the Dismiss override both pass a badge
 * count through mDismissCallback and then clear it, so whichever fires first runs the teardown and
 * any later one does nothing. The teardown hides the modal, clears Presented, hands the badge
 * count to the caller and destroys the controller.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using System;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class GiftBoxModalNavigationController : ModalNavigationController
	{
		private Action<int> mDismissCallback;
		private GiftBoxViewController mController;

		public static bool Presented
		{
			get;
			private set;
		}

		private GiftBoxModalNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController, Action<int> dismissCallback) : base(container, true)
		{
			TabBarController = tabBarController;
			mDismissCallback = dismissCallback;
		}

		public static GiftBoxModalNavigationController Create(Action<int> dismissCallback)
		{
			// Declared before construction so the lambda can capture the variable; the lambda only
			// reads it when a dismiss path runs, by which time it holds the new controller.
			GiftBoxModalNavigationController controller = null;
			controller = new GiftBoxModalNavigationController(CameraHelper.ModalLayer, MainSceneHelper.TabBarController, (int newBadgeCount) =>
			{
				controller.Disappear(true);
				Presented = false;
				if (dismissCallback != null)
				{
					dismissCallback(newBadgeCount);
				}
				controller.Destroy();
				controller = null;
			});
			controller.Appear(true);
			Presented = true;
			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			GiftBoxViewController controller = new GiftBoxViewController(ContentView, (int newBadgeCount) =>
			{
				if (mDismissCallback != null)
				{
					mDismissCallback(newBadgeCount);
					mDismissCallback = null;
				}
			});
			mController = controller;
			return controller;
		}

		protected override void Dismiss()
		{
			if (mDismissCallback != null)
			{
				// Reads mController, so this assumes CreateTopViewController has already built the
				// gift box view.
				mDismissCallback(mController.GetTotalBadge());
				mDismissCallback = null;
			}
		}
	}
}
