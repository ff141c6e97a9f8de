/*
 * Sells one special pack. The pack's SWF is looked up from the sale product's asset bundle name.
 * It supplies the list view's movie clip, is declared as required linkage, and is unloaded on
 * Destroy. Tapping a product asks for confirmation if a limited-count product has already been
 * bought, and otherwise buys it at once. After a successful purchase it shows either the server's
 * result messages or a generic purchased alert, and both routes end in CompletePurchase.
 */
using System;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PurchaseSpecialPackViewController : AbstractPurchaseViewController
    {
        /// <summary>
        /// Path and SWF name pair from LinkageSWF. The same array is returned as required linkage,
        /// used to create the view's clip, and passed to UnloadSwf.
        /// </summary>
        private string[] mSwfPathAndName = null;

        public PurchaseSpecialPackViewController(DisplayObjectContainer container, bool dismissOnPurchased, ImmutablePurchaseSaleModel saleProduct, Action<bool> dismissCallback) : base(container, 21, saleProduct, dismissOnPurchased, dismissCallback)
        {
            Content = Content.PURCHASE_SPECIAL_PACK;
            Title = mTargetSaleProduct.Title;
            mSwfPathAndName = LinkageSWF.GetPackDetailPathAndSwfName(mTargetSaleProduct.AssetBundleName);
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
            // Unloads the pack's SWF before the base teardown runs.
            LinkageSWF.UnloadSwf(mSwfPathAndName, false);
            base.Destroy();
        }
        // == AbstractPurchaseViewController ==

        protected override string[] GetRequiredLinkageSWFName()
        {
            return mSwfPathAndName;
        }

        protected override void AddListView()
        {
            base.AddListView();

            mProductListView_mc = new PurchaseProductListView(
                mProductList,
                mAgeRange,
                LinkageSWF.CreateMovieClip(mSwfPathAndName, "SpecialPackView"),
                (selectedIndex) =>
                {
                    var product = GetProductAt(selectedIndex);

                    if (product == null)
                    {
                        return;
                    }

                    // Repeat-purchase check. With SaleTimes 3 and SaleRemainTimes 2, one has been
                    // bought, so the user must confirm. When the two counts are equal, or the type
                    // is not STRUCTURE, the product is bought at once.
                    if (product.SaleType == SakashoProductType.STRUCTURE && product.SaleRemainTimes < product.SaleTimes)
                    {
                        Alert.Create(mContainer_mc.stage, "購入確認", product.Name + "已經曾經購入過了，還要再次購入嗎?", null, null, (alert, index) =>
                        {
                            // Only the positive choice buys; any other answer drops the tap.
                            if(alert.IsSelectPositive)
                            {
                                Purchase(selectedIndex);
                            }
                        }, "sfx_sys005");
                    }
                    else
                    {
                        Purchase(selectedIndex);
                    }
                },
                (detailButtonIndex) =>
                {
                    PresentWebViewController(detailButtonIndex);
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

        protected override void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncData)
        {
            base.OnPurchaseSuccess(syncData);

            ShowSpecialPackPurchasedAlert(syncData.ResultMessageList);
        }

        protected void ShowSpecialPackPurchasedAlert(ResultMessageListModel messages)
        {
            // Server messages take priority; the generic alert is used only when the list is null
            // or empty.
            if (messages != null && messages.MessageCount > 0)
            {
                PresentResultMessageListIfExists(messages);
            }
            else
            {
                // A missing sale product gives a null name to the alert instead of throwing.
                var productName = mTargetSaleProduct == null ? null : mTargetSaleProduct.ProductName;

                AlertsFactory.CreateSpecialPackPurchased(
                    mContainer_mc.stage,
                    productName,
                    (alert, index) =>
                    {
                        CompletePurchase();
                    });
            }
        }

        private void PresentResultMessageListIfExists(ResultMessageListModel messages)
        {
            ResultMessagesViewController.Create(messages, (toContent) =>
            {
                // Stores the content chosen on the messages screen in ToContentOnDismiss before
                // the purchase is finished.
                ToContentOnDismiss = toContent;
                CompletePurchase();
            });
        }
    }
}
