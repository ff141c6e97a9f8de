/*
 * Screen for buying star pieces. It passes 0 and no sale product to the base and builds the
 * product list with no custom movie clip. It buys on any tap without a repeat-purchase check.
 * After a successful purchase it shows the star piece purchased alert with no message list.
 */
using System;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PurchaseVCViewController : AbstractPurchaseViewController
    {
        public PurchaseVCViewController(DisplayObjectContainer container, bool dismissOnPurchased, Action<bool> dismissCallback) : base(container, 0, null, dismissOnPurchased, dismissCallback)
        {
            Content = Content.PURCHASE_STAR_PIECE;
            Title = "星石購買";
        }

        // == AppViewController ==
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

        // == AbstractPurchaseViewController ==
        protected override void AddListView()
        {
            base.AddListView();

            // The null clip argument means no pack-specific SWF is used, unlike the special pack
            // controller, which passes its own.
            mProductListView_mc = new PurchaseProductListView(
                mProductList,
                mAgeRange,
                null,
                (selectedIndex) =>
                {
                    Purchase(selectedIndex);
                },
                (detailsButtonIndex) =>
                {
                    PresentWebViewController(detailsButtonIndex);
                },
                () =>
                {
                    Dismiss();
                });
            mView_mc.addChild(mProductListView_mc);
        }

        protected override void RemoveListView()
        {
            base.RemoveListView();
        }

        /// <summary>
        /// The base handling runs first, then the alert is shown. Passing null means no result
        /// message list is given to it.
        /// </summary>
        protected override void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncDaya)
        {
            base.OnPurchaseSuccess(syncDaya);

            ShowStarPiecePurchasedAlert(null);
        }
    }
}
