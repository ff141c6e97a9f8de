/*
 * Base controller for the purchase screens. On appearing it runs a chained task that loads SWF
 * bundles, fetches the product list for mProductLabel, the Sakasho age zone and the purchase
 * limit, and then builds the list view. Purchase checks the age and monthly limits held in
 * mAgeRange before calling PurchaseHelper.Purchase. Depending on the error it then goes to
 * birthday input, a consumed-yen refresh, a sync retry or purchase recovery. The retrieve
 * coroutines fill the shared fields mProductList, mCurrentSakashoAgeZone and mAgeRange. The
 * purchase and error handlers read these fields and then lock or unlock the stage.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Prefs;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractPurchaseViewController : AppViewController
	{
		// ==================================================
		// Variable
		// ==================================================
		protected Action<bool>  mDismissCallback;
		protected bool mDismissOnPurchased;
		protected ImmutablePurchaseSaleModel  mTargetSaleProduct;

		protected MutablePurchaseProductListModel  mProductList;
		protected ImmutablePurchaseProductModel  mSelectedProduct;
		protected MutablePurchaseAgeRangeModel mAgeRange;
		/// <summary>
		/// Label sent to RetrievePurchaseProductList to pick which products are listed.
		/// </summary>
		protected int mProductLabel;

		protected PurchaseProductListView mProductListView_mc = null;
		/// <summary>
		/// Set by RetrieveSakashoAgeZone and sent by RetrievePurchaseLimit, so it must be fetched
		/// first.
		/// </summary>
		private PurchaseAgeZone mCurrentSakashoAgeZone;

		public AbstractPurchaseViewController(DisplayObjectContainer container, int productLabel, ImmutablePurchaseSaleModel saleProduct, bool dismissOnPurchased, Action<bool> dismissCallback) : base(container)
		{
			mTargetSaleProduct = saleProduct;
			// A sale product's label wins over the passed label: with saleProduct.Label 5 and
			// productLabel 3, the list is fetched for 5.
			mProductLabel = mTargetSaleProduct == null ? productLabel : mTargetSaleProduct.Label;
			mDismissOnPurchased = dismissOnPurchased;
			mDismissCallback = dismissCallback;
		}

		public bool Purchased { get; protected set; }

		public Content ToContentOnDismiss { get; protected set; }

		/// <summary>
		/// Dismiss reads this and does nothing while the stage is locked.
		/// </summary>
		public bool LockedStage { get { return ApplicationUtils.LockedStage(mContainer_mc.stage); } }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			if (NavigationController != null) {
				NavigationController.NavigationBar.UpdateUserData(UserManager.Instance.User);
			}

			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);

			RemoveListView();
		}

		public override void Destroy()
		{
			RemoveListView();

			base.Destroy();
		}

		protected void StartAppearTask()
		{
			StopAppearTask();
			// RetrieveSakashoAgeZone is listed before RetrievePurchaseLimit because the limit
			// request sends mCurrentSakashoAgeZone when it starts. The stage is locked after
			// ReadyTask and again after bundle loading, and unlocked only in the final step.
			RunAppearTask(
				ReadyTask(),
				Routine.Func(() => LockStage()),
				LoadSwfBundles(LinkageSWF.PURCHASE, GetRequiredLinkageSWFName()),
				Routine.Func(() => LockStage()),
				RetrievePurchaseList(),
				RetrieveSakashoAgeZone(),
				RetrievePurchaseLimit(),
				Routine.Func(() => {
					UnlockStage();
					AddListView();
				})
			);
		}

		/// <summary>
		/// Subclasses can name extra SWF bundles to load with LinkageSWF.PURCHASE; the base adds
		/// none.
		/// </summary>
		protected virtual string[] GetRequiredLinkageSWFName()
		{
			return null;
		}

		protected virtual IEnumerator ReadyTask()
		{
			yield break;
		}

		/// <summary>
		/// Base step only unlocks and clears any existing list view, so repeated task runs do not
		/// stack views; overrides build the new view.
		/// </summary>
		protected virtual void AddListView()
		{
			UnlockStage();
			RemoveListView();
		}

		/// <summary>
		/// Guarded by the null check, so Disappear and Destroy can both call it without destroying
		/// the view twice.
		/// </summary>
		protected virtual void RemoveListView()
		{
			if (mProductListView_mc != null) {
				mProductListView_mc.Destroy();
				mView_mc.removeChild(mProductListView_mc);
				mProductListView_mc = null;
			}
		}

		protected void Purchase(int selectedProductIndex)
		{
			// Returns early for an out-of-range index or a list not yet loaded (see GetProductAt).
			var product = GetProductAt(selectedProductIndex);
			if (product == null) {
				return;
			}

			// 年齢不明の場合、生年月日登録ViewController表示
			if (mAgeRange.IsSetAgeRequired(product.Price)) {
				PresentInputBirthdayController(selectedProductIndex);
				return;
			}

			// Any reason other than OK shows the limit-over alert and stops before a request is
			// sent.
			var reason = mAgeRange.ValidatePurchase(product.Price);
			if (reason != PurchaseDisableReason.OK) {
				AlertsFactory.CreatePurchaseProductLimitOverAlert(mContainer_mc.stage, mAgeRange, null);
				return;
			}

			// Stays locked until a success, cancel or error handler unlocks it.
			LockStage();

			mSelectedProduct = product;
			PurchaseHelper.Purchase(mSelectedProduct,
				(syncData) => {
					// success
					UnityUtils.StartCoroutine(GoPurchaseSuccess(syncData));
				},
				(cancelMessage) => {
					UnlockStage();
				},
				(sakashoError) => {
					// Response code 511 goes to purchase recovery ahead of every error-code check.
					if (sakashoError.ResponseCode == 511) {
						RecoverySakashoError(sakashoError);
					} else if (sakashoError.ErrorCode == "PLAYER_AGE_UNKNOWN") {
						OnSakashoError(sakashoError, () => PresentInputBirthdayController(selectedProductIndex));
					} else if (sakashoError.ErrorCode == "MONTHLY_TOTAL_AMOUNT_OVER") {
						OnSakashoError(sakashoError, () => StartSetConsumedYenTask(mSelectedProduct.Price, sakashoError));
					} else if (sakashoError.ErrorCode == "EXCEEDED_PRODUCT_QUANTITY_LIMIT") {
						OnSakashoError(sakashoError, () => {
							// Builds sync parameters for the selected product with 0 as the last
							// argument and hands them to RetrySync, which stores them before the
							// retry controller runs.
							var json = PurchaseSyncAPI.CreateRequestParams(mSelectedProduct.Id, mSelectedProduct.Name, mSelectedProduct.Price, 0);
							RetrySync(json);
						});
					} else {
						OnSakashoError(sakashoError, null);
					}
				},
				(syncAPIError) => {
					OnPurchaseSyncError(syncAPIError);
				}
			);
		}

		private IEnumerator GoPurchaseSuccess(ImmutablePurchaseSyncModel syncData)
		{
			// Success handling waits two seconds after the purchase callback.
			yield return new WaitForSeconds(2f);
			OnPurchaseSuccess(syncData);
			yield return null;
		}

		protected virtual void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncData)
		{
			// The stage is unlocked inside the user-data callback. The age-range and list updates
			// below run at once, without waiting for it.
			UserManager.Instance.RetrieveUserData(apiError => {
				UnlockStage();
				if (apiError == null) {
					Purchased = true;
					new Alert(null, "購買成功", string.Empty, string.Empty, (sender, index) => {
					}).ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
				} else {
					AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert, index) => {
						UserManager.Instance.RetrieveUserData(null, false);
					}, "關閉");
				}	
			}, false);

			// Adds the price to the monthly total locally, e.g. 1000 already spent plus a 500
			// product gives 1500.
			mAgeRange.ChangeMonthlyAmount(mAgeRange.MonthlyAmount + mSelectedProduct.Price);
			mProductList.SyncPurchase(mSelectedProduct.Id, null);
			mProductListView_mc.Update();
		}

		/// <summary>
		/// Without a closeCallback, closing the alert falls back to CompletePurchase.
		/// </summary>
		protected void ShowStarPiecePurchasedAlert(Action closeCallback)
		{
			AlertsFactory.CreateStarPiecePurchased(mContainer_mc.stage, (alert, index) => {
				if (closeCallback != null) {
					closeCallback();
				} else {
					CompletePurchase();
				}
			});
		}

		protected void CompletePurchase()
		{
			if (mDismissOnPurchased) {
				Dismiss();
			}
		}

		/// <summary>
		/// Ignored while the stage is locked. The callback is cleared after use, so the owner is
		/// told at most once.
		/// </summary>
		protected void Dismiss()
		{
			if (LockedStage){ return; }

			if (mDismissCallback != null) {
				mDismissCallback(Purchased);
			}
			mDismissCallback = null;
		}

		protected void PresentWebViewController(int index)
		{
			Content destinationContent = Content.UNKNOWN;
			// Index 0 opens WEBVIEW_LAW and 1 opens WEBVIEW_PURCHASE_LAW; any other index passes
			// Content.UNKNOWN.
			switch (index) {
			case 0:
				destinationContent = Content.WEBVIEW_LAW;
				break;
			case 1:
				destinationContent = Content.WEBVIEW_PURCHASE_LAW;
				break;
			default:
				break;
			}
			PresentModalWebViewController(mContainer_mc.stage, destinationContent, null, null);
		}

		protected void LockStage()
		{
			ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
		}

		protected void UnlockStage()
		{
			ApplicationUtils.UnlockStage(mContainer_mc.stage);
		}

		protected ImmutablePurchaseProductModel GetProductAt(int index)
		{
			// With Count 3, index 3 or -1 gives null, as does any index before the list is loaded.
			if (mProductList == null || index < 0 || mProductList.Count <= index) {
				return null;
			}

			return mProductList[index];
		}

		private IEnumerator CheckRecoveryProducts()
		{
			bool waiting = true;
			RecoveryIfRequired(true, isRecoveryed => {
				waiting = false;
			});

			while (waiting) {
				yield return null;
			}
		}

		private void RecoveryIfRequired(bool lockOnComplete, Action<bool> completeCallback)
		{
			PurchaseRecoveryController.Create(mContainer_mc, lockOnComplete, true, isRecoveryed => {
				completeCallback(isRecoveryed);
			});
		}

		private IEnumerator RetrievePurchaseList()
		{
			bool waiting = true;

			// The error callbacks leave waiting set; OnSakashoError and OnAPIError stop the appear
			// task instead of ending this loop.
			PurchaseHelper.RetrievePurchaseProductList(mProductLabel, (list) => {
				mProductList = list;
				waiting = false;
			}, (sakashoError) => {
				OnSakashoError(sakashoError);
			}, (apiError) => {
				OnAPIError(apiError);
			});

			while (waiting) {
				yield return null;
			}
		}

		private IEnumerator RetrieveSakashoAgeZone()
		{
			bool waiting = true;
			PurchaseHelper.GetSakashoAgeZone((result) => {
				mCurrentSakashoAgeZone = result;
				waiting = false;
			}, (error) => {
				OnSakashoError(error);
			});
						
			while (waiting) {
				yield return null;
			}
		}

		private IEnumerator RetrievePurchaseLimit()
		{
			bool waiting = true;
			PurchaseLimitAPI api = new PurchaseLimitAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, ageRange) => {
				mAgeRange = ageRange;
				waiting = false;
			}, (sender, error) => {
				OnAPIError(error);
			});
			// Sends the zone from the previous step; if the zone was not fetched, the field keeps
			// its default value.
			api.Send(mCurrentSakashoAgeZone);

			while (waiting) {
				yield return null;
			}
		}

		private void PresentInputBirthdayController(int targetProductIndex)
		{
			// Declared before assignment so the callback can capture and destroy the same
			// controller instance.
			PurchaseInputBirthdayController controller = null;
			controller = new PurchaseInputBirthdayController(mContainer_mc, (inputCompleted, year, month) => {
				if (inputCompleted) {
					CompleteInputBirthday(targetProductIndex, year, month);
				}
				controller.Destroy();
				controller = null;
			});
			controller.Appear(true);
		}

		private void CompleteInputBirthday(int targetProductIndex, int year = 0, int month = 0)
		{
			// Both parts must be positive; 0 is what the input controller reports for an unchosen
			// year or month.
			if (year > 0 && month > 0) {
				StartSetBirthdayTask(targetProductIndex, year, month);
			} else {
				Alert.Create(mContainer_mc.stage, null, "西暦と月を正しく設定してください。", null, "關閉", "sfx_sys005");
			}
		}

		private void StartSetBirthdayTask(int selectedProductIndex, int year, int month)
		{
			// After the birthday is set, the age zone and limit are fetched again so mAgeRange
			// reflects the new age before the purchase is retried.
			StopAppearTask();
			LockStage();
			RunAppearTask(
				SetBirthdayToSakasho(year, month),
				RetrieveSakashoAgeZone(),
				RetrievePurchaseLimit(),
				Routine.Func(() => {
					UnlockStage();
					AddListView();

					var selectedProduct = GetProductAt(selectedProductIndex);
					if (selectedProduct == null) { return; }

					bool purchaseLimitChecked = (mAgeRange.ValidatePurchase(selectedProduct.Price) == PurchaseDisableReason.OK) ? true : false;
					// Only a RANGE_2 user who passes the limit check sees the age-range alert
					// before purchasing. Everyone else goes straight to Purchase, which shows the
					// limit-over alert itself if the check fails.
					if (mAgeRange.AgeZone == PurchaseAgeZone.RANGE_2 && purchaseLimitChecked) {
						AlertsFactory.CreateAgeRangeAlert(mContainer_mc.stage, mAgeRange, (alert, index) => {
							Purchase(selectedProductIndex);
						});
					} else {
						Purchase(selectedProductIndex);
					}
				})
			);
		}

		private IEnumerator SetBirthdayToSakasho(int year, int month)
		{
			bool waiting = true;
			PurchaseHelper.SetBirthdayToSakasho(year, month, () => {
				waiting = false;
			}, (sakashoError) => {
				OnSakashoError(sakashoError);
			});

			while (waiting) {
				yield return null;
			}
		}

		private void StartSetConsumedYenTask(int targetPrice, SakashoError sakashoError)
		{
			// エラー後、月額を更新して上限チェック

			StopAppearTask();
			LockStage();
			RunAppearTask(
				SetConsumedYenToAPI(sakashoError),
				Routine.Func(() => {
					UnlockStage();
					AddListView();

					var reason = mAgeRange.ValidatePurchase(targetPrice);
					if (reason != PurchaseDisableReason.OK) {
						AlertsFactory.CreatePurchaseProductLimitOverAlert(mContainer_mc.stage, mAgeRange, null);
					}
				})
			);
		}

		private IEnumerator SetConsumedYenToAPI(SakashoError sakashoError)
		{
			// Without error detail no request is sent and mAgeRange keeps its old value.
			if (sakashoError == null) { yield break; }
			if (sakashoError.ErrorDetailJSON == null) { yield break; }

			bool waiting = true;
			PurchaseSetConsumedYenAPI api = new PurchaseSetConsumedYenAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, range) => {
				mAgeRange = range;
				waiting = false;
			}, (sender, apiError) => {
				OnAPIError(apiError);
			});

			var json = JSONNode.Parse(sakashoError.ErrorDetailJSON);
			// Reads the consumed_yen field from the error detail as an int and sends it to the
			// server.
			api.Send(json["consumed_yen"].AsInt);

			while (waiting) {
				yield return null;
			}
		}

		private void RecoverySakashoError(SakashoError error)
		{
			OnSakashoError(error, () => {
				LockStage();
				// Recovery runs without relocking on completion, and the screen is dismissed only
				// when something was recovered.
				RecoveryIfRequired(false, isRecovered => {
					if (isRecovered) {
						Dismiss();
					}
				});
			});
		}

		private void RetrySync(JSONNode persistantJSON = null)
		{
			// Stores the pending sync data in user prefs for the retry controller; with null it
			// relies on whatever is already stored.
			if (persistantJSON != null) {
				UserPrefs.UncompletePurchaseSyncJSON = persistantJSON;
			}

			// Whatever the result, the purchase is marked done and the screen is dismissed.
			PurchaseSyncRetryController.Create(mContainer_mc, false, (result) => {
				Purchased = true;
				Dismiss();
			});
		}

		private void OnPurchaseSyncError(APIError syncAPIError)
		{
			OnAPIError(syncAPIError, () => {
				RetrySync();
			});
		}

		/// <summary>
		/// A closeCallback replaces the default close action. Without one, the screen is dismissed
		/// unless the error marks a canceled purchase.
		/// </summary>
		private void OnSakashoError(SakashoError sakashoError, Action closeCallback = null)
		{
			StopAppearTask();
			UnlockStage();

			AlertsFactory.CreateSakashoError(mContainer_mc.stage, sakashoError, (sender, index) => {
				if (closeCallback != null) {
					closeCallback();
				} else {
					if (!APIStatusHelper.IsPurchaseCanceled(sakashoError)) {
						Dismiss();
					}
				}
			}, "關閉");
		}

		/// <summary>
		/// Unlike the Sakasho path, closing without a callback always dismisses.
		/// </summary>
		private void OnAPIError(APIError apiError, Action closeCallback = null)
		{
			UnlockStage();
			StopAppearTask();

			AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (sender, index) => {
				if (closeCallback != null) {
					closeCallback();
				} else {
					Dismiss();
				}
			}, "關閉");
		}
	}
}
