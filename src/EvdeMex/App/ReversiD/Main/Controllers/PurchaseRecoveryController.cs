/*
 * Restores earlier store purchases through a controller with no screen of its own. Create builds
 * it, shows it at once and destroys it after the caller's callback has run. When
 * purchasingStatusRequired is set, it first asks PurchaseHelper whether anything can be recovered
 * and lets the user confirm; otherwise it goes straight to Recovery. The stage is locked while a
 * PurchaseHelper request is pending and unlocked before each alert appears. Each ending goes
 * through Complete, which sets the final lock state and reports whether purchases were recovered.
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
    public class PurchaseRecoveryController : AppViewController
    {
        /// <summary>
        /// When true, Complete leaves the stage locked instead of unlocking it.
        /// </summary>
        private bool mLockOnCompleted;
        private bool mPurchasingStatusRequired;
        private Action<bool> mCompleteCallback;

        public PurchaseRecoveryController(
            DisplayObjectContainer container,
            bool lockOnCompleted,
            bool purchasingStatusRequired,
            Action<bool> completeCallback)
            : base(container)
        {
            mLockOnCompleted = lockOnCompleted;
            mPurchasingStatusRequired = purchasingStatusRequired;
            mCompleteCallback = completeCallback;
        }

        public static PurchaseRecoveryController Create(
            DisplayObjectContainer container,
            bool lockOnCompleted,
            bool purchasingStatusRequired,
            Action<bool> completeCallback)
        {
            // The local is assigned before the wrapped callback can run, so the callback can
            // destroy this same controller after it reports the result.
            PurchaseRecoveryController controller = null;
            controller = new PurchaseRecoveryController(
                container,
                lockOnCompleted,
                purchasingStatusRequired,
                (isRecovered) =>
                {
                    if (completeCallback != null)
                    {
                        completeCallback.Invoke(isRecovered);
                    }

                    // Destroy runs only after the caller has been given the result.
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

            if (mPurchasingStatusRequired)
            {
                CheckPurchasingStatus();
            }
            else
            {
                Recovery();
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void CheckPurchasingStatus()
        {
            LockStage();

            // If nothing can be recovered, the flow ends with Complete(false) and shows no alert.
            PurchaseHelper.CheckPurchassingStatus((canRecovery) =>
            {
                if (canRecovery)
                {
                    ShowStartRecoveryConfirmAlert();
                }
                else
                {
                    Complete(false);
                }
            });
        }

        private void ShowStartRecoveryConfirmAlert()
        {
            UnlockStage();

            // The callback does not check which button was pressed, so closing this alert starts
            // Recovery.
            AlertsFactory.CreateRecoveryPurchaseConfirm(mContainer_mc.stage, (alert, index) =>
            {
                Recovery();
            });
        }

        private void Recovery()
        {
            LockStage();

            // There are three outcomes. A result flag leads to the success alert or
            // Complete(false). A store error is shown as an alert that ends in Complete(false). A
            // sync API error is handed to PurchaseSyncRetryController.
            PurchaseHelper.Recovery((isRecovered) =>
            {
                UnlockStage();

                if (isRecovered)
                {
                    ShowRecoveryCompleteAlert();
                }
                else
                {
                    Complete(false);
                }
            },
            (sakashoError) =>
            {
                ShowRecoveryErrorAlert(sakashoError);
            },
            (syncAPIError) =>
            {
                RetrySync(syncAPIError);
            });
        }

        private void RetrySync(APIError apiError)
        {
            // The retry controller is created with lockOnCompleted false. A non-null sync result
            // counts as recovered, so a null result becomes Complete(false).
            PurchaseSyncRetryController.Create(mContainer_mc, false, (ImmutablePurchaseSyncModel result) =>
            {
                Complete(result != null);
            });
        }

        private void ShowRecoveryCompleteAlert()
        {
            UnlockStage();

            AlertsFactory.CreateRecoveryPurchaseSuccess(mContainer_mc.stage, (alert, index) =>
            {
                Complete(true);
            });
        }

        private void ShowRecoveryErrorAlert(SakashoError sakashoError)
        {
            UnlockStage();

            AlertsFactory.CreateSakashoError(mContainer_mc.stage, sakashoError, (sender, index) =>
            {
                Complete(false);
            }, "關閉");
        }

        /// <summary>
        /// The callback is cleared after the call, so only the first Complete reaches the caller;
        /// later calls only change the lock state.
        /// </summary>
        private void Complete(bool isRecovered)
        {
            if (mLockOnCompleted)
            {
                LockStage();
            }
            else
            {
                UnlockStage();
            }

            if (mCompleteCallback != null)
            {
                mCompleteCallback.Invoke(isRecovered);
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

    }
}
