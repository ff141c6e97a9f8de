/*
 * Modal navigation controller that hosts one purchase view controller, chosen by destination
 * content, and forwards its dismissal to the owner. The owner receives a purchased flag and a
 * content to go to; only the special-pack screen supplies a content other than UNKNOWN.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PurchaseNavigationController : ModalNavigationController
	{
		// ==================================================
		// Variable
		// ==================================================
		private Action<bool, Content>  mDismissCallback;
		private bool mDismissOnPurchased;
		private ImmutablePurchaseSaleModel mSaleProduct;

		private AbstractPurchaseViewController  mTopController;

		public PurchaseNavigationController(DisplayObjectContainer container, bool dismissOnPurchased, bool connectLiveServerOnDestroy, ImmutablePurchaseSaleModel saleProduct, Action<bool, Content> dismissCallback) : base(container, connectLiveServerOnDestroy)
		{
			mDismissOnPurchased = dismissOnPurchased;
			mDismissCallback = dismissCallback;
			mSaleProduct = saleProduct;
		}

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
			// Cleared before base teardown, so a dismissal arriving after Destroy is not reported.
			mDismissCallback = null;
			base.Destroy();
		}

		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			switch (destinationContent) {
			case Content.PURCHASE_SPECIAL_PACK:
				// The special-pack screen gets the sale product and passes its ToContentOnDismiss;
				// every other content gets the standard screen and Content.UNKNOWN.
				mTopController = new PurchaseSpecialPackViewController(ContentView, mDismissOnPurchased, mSaleProduct, (purchased) => {
					Dismiss(purchased, mTopController.ToContentOnDismiss);
				});
				break;
			default:
				mTopController = new PurchaseVCViewController(ContentView, mDismissOnPurchased, (purchased) => {
					Dismiss(purchased, Content.UNKNOWN);
				});
				break;
			}
			return mTopController;
		}

		protected override void Dismiss()
		{
			// Reads Purchased from the top controller, so CreateTopViewController must have run
			// before this is called.
			Dismiss(mTopController.Purchased, Content.UNKNOWN);
		}

		protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
		{
			return new NavigationBarPurchase(callback);
		}

		/// <summary>
		/// Reports at most once because the callback is cleared after the first call.
		/// </summary>
		private void Dismiss(bool purchased, Content content = Content.UNKNOWN)
		{
			if (mDismissCallback != null) {
				mDismissCallback(purchased, content);
			}
			mDismissCallback = null;
		}
	}
}
