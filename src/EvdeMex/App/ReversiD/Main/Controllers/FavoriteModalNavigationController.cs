/*
 * Presents FavoriteCardBoxViewController as a modal over the modal layer. Create builds the
 * controller, adds a close button, shows it and sets the static Presented flag. The stored
 * callback hides the modal, clears the flag, reports whether the favorites changed, and destroys
 * the controller. Dismiss passes through that callback at most once.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class FavoriteModalNavigationController : ModalNavigationController
	{
		Action<bool> mDismissCallback;

		FavoriteModalNavigationController(DisplayObjectContainer container, Action<bool> dissmissCallback) : base(container, true)
		{
			mDismissCallback = dissmissCallback;
		}

		public static FavoriteModalNavigationController Create(Action<bool> dismissCallback)
		{
			FavoriteModalNavigationController controller = null;
			// The variable is declared before it is assigned so the lambda can reach the
			// controller it belongs to.
			controller = new FavoriteModalNavigationController(CameraHelper.ModalLayer, (isUpdated) =>
			{
				controller.Disappear(true);
				Presented = false;
				dismissCallback?.Invoke(isUpdated);
				controller.Destroy();
				controller = null;
			});

			controller.AddCloseButton();

			controller.Appear(true);
			Presented = true;

			return controller;
		}

		/// <summary>
		/// Static, so it tracks whether any favorite modal is showing.
		/// </summary>
		public static bool Presented { get; private set; }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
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
			// A successful registration in the child controller also ends in Dismiss, the same
			// path the close button uses.
			FavoriteCardBoxViewController controller = new FavoriteCardBoxViewController(ContentView, () => { Dismiss(); });
			return controller;
		}

		/// <summary>
		/// Asks the child controller whether the favorites changed and forwards that answer.
		/// Nulling the callback makes any later call do nothing.
		/// </summary>
		protected override void Dismiss()
		{
			if(mDismissCallback != null)
			{
				FavoriteCardBoxViewController controller = this.CurrentViewController as FavoriteCardBoxViewController;
				bool result = controller.Dismiss();
				mDismissCallback(result);
				mDismissCallback = null;
			}
		}
	}
}
