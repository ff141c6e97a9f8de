/*
 * Checks for unfinished purchases and reports whether anything was recovered. Users without a
 * valid UUID complete at once. Otherwise the stage is locked, the session is optionally refreshed,
 * any pending purchase sync is retried and then Sakasho purchase recovery runs. IsRecoveryed is
 * true if either step recovered something. When resultAlertRequired is set and nothing was
 * recovered, an alert must be closed before the result callback runs.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PurchaseRecoveryCheckController
	{
		private bool mRetrieveSessionRequred;
		private bool mResultAlertRequired;
		private bool mSakashoPurchasingStatusRequired;
		private Action<bool> mResultCallback;
		private DisplayObjectContainer mContainer_mc;

		public PurchaseRecoveryCheckController(DisplayObjectContainer container, bool retrieveSessionRequired, bool resultAlertRequired, bool sakashoPurchasingStatusRequired, Action<bool> resultCallback)
		{
			mContainer_mc = container;

			mRetrieveSessionRequred = retrieveSessionRequired;
			mResultAlertRequired = resultAlertRequired;
			mSakashoPurchasingStatusRequired = sakashoPurchasingStatusRequired;
			mResultCallback = resultCallback;
		}

		public bool IsRecoveryed {
			get {
				return IsSakashoRecoveryed || IsAPISyncRecoveryed;
			}
		}
		public bool IsSakashoRecoveryed { get; private set; }
		public bool IsAPISyncRecoveryed { get; private set; }

		public void Appear()
		{
			// 登録なしの場合
			if (!UserManager.Instance.Session.HaveValidUUID) {
				Complete();
				return;
			}

			// Unlocked again in Complete, CallResultCallback or the session error path.
			ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
			if (mRetrieveSessionRequred) {
				RetrieveSession();
			} else {
				RecoveryPurchaseIfExists();
			}
		}

		public void Disappear(bool animated)
		{
		}

		public void Destroy()
		{
			mResultCallback = null;
		}

		private void RetrieveSession()
		{
			LoginHelper retrieveSessionHelper = new LoginHelper();
			retrieveSessionHelper.RetrieveSession(false,
				() => {
					RecoveryPurchaseIfExists();
				}, (apiError) => {
					// On a session error neither flag has been set, so the result callback reports
					// false.
					ApplicationUtils.UnlockStage(mContainer_mc.stage);
					AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert, index) => {
						CallResultCallback();
					}, "關閉");
				}
			);
		}

		private void RecoveryPurchaseIfExists()
		{
			// The sync retry runs first, and Sakasho recovery starts only from its completion
			// callback.
			CheckUncompletePurchaseSync(() => {
				PurchaseRecoveryController.Create(mContainer_mc.stage, false, mSakashoPurchasingStatusRequired, isRecoveryed => {
					IsSakashoRecoveryed = isRecoveryed;
					Complete();
				});
			});
		}

		private void CheckUncompletePurchaseSync(Action callback)
		{
			PurchaseSyncRetryController.Create(mContainer_mc.stage, false, (result) => {
				// Any non-null retry result counts as a recovered sync.
				IsAPISyncRecoveryed = (result != null) ? true : false;
				if (callback != null) {
					callback();
				}
				// Clears the captured callback so a second completion from the retry controller
				// does not start recovery twice.
				callback = null;
			});
		}

		private void Complete()
		{
			ApplicationUtils.UnlockStage(mContainer_mc.stage);

			if (mResultAlertRequired && !IsRecoveryed){
				AlertsFactory.CreatePurchaseRecoveryCheckCompleted(mContainer_mc.stage, (sender, index) =>{
					CallResultCallback();
				});
			} else {
				CallResultCallback();
			}
		}

		private void CallResultCallback()
		{
			// Unlocks again because the alert path reaches here later. After Destroy the callback
			// is null and nothing is reported.
			ApplicationUtils.UnlockStage(mContainer_mc.stage);

			if (mResultCallback != null) {
				mResultCallback(IsRecoveryed);
			}
		}
	}
}
