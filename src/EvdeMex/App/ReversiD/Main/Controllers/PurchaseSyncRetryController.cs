/*
 * Finishes a store purchase whose server sync was left incomplete, through a controller with no
 * screen of its own. Create shows it at once and destroys it after the caller's callback has run.
 * Appear asks PurchaseHelper whether sync work is pending; if none is, it completes with null,
 * otherwise it asks the user and then runs the sync. A sync error shows an alert whose dismissal
 * runs the check again. This loop repeats until nothing is pending or a sync succeeds. The caller
 * receives the sync result, or null when no sync was needed.
 */
using System;

using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PurchaseSyncRetryController : AppViewController
    {
        /// <summary>
        /// When true, Complete leaves the stage locked; otherwise it unlocks it.
        /// </summary>
        private bool mLockOnCompleted;
        private Action<ImmutablePurchaseSyncModel> mCompleteCallback;

        public PurchaseSyncRetryController(
            DisplayObjectContainer container,
            bool lockOnCompleted,
            Action<ImmutablePurchaseSyncModel> completeCallback)
            : base(container)
        {
            mLockOnCompleted = lockOnCompleted;
            mCompleteCallback = completeCallback;
        }

        public static PurchaseSyncRetryController Create(
            DisplayObjectContainer container,
            bool lockOnCompleted,
            Action<ImmutablePurchaseSyncModel> completeCallback)
        {
            PurchaseSyncRetryController controller = null;
            controller = new PurchaseSyncRetryController(
                container,
                lockOnCompleted,
                (result) =>
                {
                    if (completeCallback != null)
                    {
                        completeCallback.Invoke(result);
                    }

                    controller.Destroy();
                }
            );

            controller.Appear(true);
            return controller;
        }

        // == AppViewController ==
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            CheckUncompletePurchaseSync();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void CheckUncompletePurchaseSync()
        {
            // The check returns at once. The lock taken here is released by the alert or by
            // Complete.
            LockStage();

            if (PurchaseHelper.CheckUncompletePurchaseSync())
            {
                ShowUncompletePurchaseSyncAlert();
            }
            else
            {
                Complete(null);
            }
        }

        private void SyncUncompletePurchase()
        {
            LockStage();

            // Success leads to the completion alert; an API error leads to the error alert.
            PurchaseHelper.SyncUncompletePurchase((sync) =>
            {
                ShowCompleteAlert(sync);
            },
            (syncAPIError) =>
            {
                ShowSyncErrorAlert(syncAPIError);
            });
        }

        private void Complete(ImmutablePurchaseSyncModel result)
        {
            if (mLockOnCompleted)
            {
                LockStage();
            }
            else
            {
                UnlockStage();
            }

            // The callback is cleared after the first call, so the result is never reported twice.
            if (mCompleteCallback != null)
            {
                mCompleteCallback.Invoke(result);
                mCompleteCallback = null;
            }
        }

        private void LockStage()
        {
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
        }

        private void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        private bool LockedStage { get { return ApplicationUtils.LockedStage(mContainer_mc.stage); } }

        // Alert
        private void ShowUncompletePurchaseSyncAlert()
        {
            UnlockStage();

            AlertsFactory.CreateUncompletePurchaseSync(mContainer_mc.stage, (alert, index) =>
            {
                SyncUncompletePurchase();
            });
        }

        private void ShowSyncErrorAlert(APIError apiError)
        {
            UnlockStage();

            // Whichever button closes the error alert, the pending sync is checked again rather
            // than the flow ending.
            AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert, index) =>
            {
                // Do the Check again.
                CheckUncompletePurchaseSync();
            }, "關閉");
        }

        private void ShowCompleteAlert(ImmutablePurchaseSyncModel data)
        {
            UnlockStage();

            // Reuses the purchase-recovered success alert; closing it passes the sync data on to
            // Complete.
            AlertsFactory.CreateRecoveryPurchaseSuccess(mContainer_mc.stage, (alert, index) =>
            {
                Complete(data);
            });
        }
    }
}
