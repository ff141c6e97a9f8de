/*
 * Handles the in-app purchase flow: it loads the sale list through the app API, starts a store
 * purchase through SDKWrapper, and recovers and syncs completed payments with the server.
 * Purchase, CheckPurchassingStatus and Recovery share the static flag mIsRunning. Each sets the
 * flag before its asynchronous call and clears it in every callback, and a call made while the
 * flag is set returns at once through its cancel or false path. A sync request is written to
 * UserPrefs before it is sent. It is removed once the server accepts it or reports it impossible,
 * so an interrupted sync can be detected by CheckUncompletePurchaseSync and resent by
 * SyncUncompletePurchase.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Prefs;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class PurchaseHelper
    {
        public static void Destroy()
        {
        }

        /// <summary>
        /// Builds the product list from the sale list fetched by RetrieveSaleList and tags it with
        /// label; server errors reach the caller through apiFailure.
        /// </summary>
        public static void RetrievePurchaseProductList(int label, System.Action<MutablePurchaseProductListModel> success, System.Action<SakashoError> failure, System.Action<APIError> apiFailure)
        {
            RetrieveSaleList((ImmutablePurchaseSaleListModel saleList) => {
                MutablePurchaseProductListModel model = new MutablePurchaseProductListModel(label, saleList);
                success(model);
            }, (APIError apiError) => {
                apiFailure(apiError);
            });
        }

        public static void Purchase(ImmutablePurchaseProductModel product, System.Action<ImmutablePurchaseSyncModel> success, System.Action<string> cancel, System.Action<SakashoError> failureSakasho, System.Action<APIError> failureSync)
        {
            // Re-entry guard: while a purchase, status check or recovery holds the flag, the
            // caller is answered through cancel instead of a second store transaction being
            // started.
            if(mIsRunning)
            {
                cancel("現在無法購買。購買相關的處理正在運行，請稍候再試。");
                return;
            }
            mIsRunning = true;

            // The SDK login data arrives as a JSON string; its loginType field picks the branch
            // below and its account field names the buyer.
            JSONNode loginData = JSON.Parse(SDKWrapper.Instance.GetLoginData());
            // The store product id ends in the item id zero-padded to two digits, e.g. Id 7 gives
            // item07 and Id 12 gives item12; ids above 99 keep all their digits.
            var productId = string.Format("com.obneto.gon.item{0:00}", product.Id);

            // No store call follows in this branch, so the flag is cleared first. An alert then
            // offers account binding, and the caller is cancelled at once without waiting for the
            // user's choice.
            if (loginData["loginType"].Value == "4")
            {
                mIsRunning = false;
                Alert alert = new Alert(null, "遊客需要綁定才能購買\n是否立即綁定？", "綁定", "取消", (IAlert sender, int index) =>
                {
                    // Only the positive button opens the binding screen; the other button just
                    // closes the alert.
                    if (sender.IsSelectPositive)
                    {
                        SDKWrapper.Instance.ShowAccountBindingStoryBoardWithViewController();
                    }
                }
                    );
                alert.ShowAt(ApplicationMain.AlertContainer.stage, "sfx_sys005");
                cancel("遊客需要綁定才能購買。");
                return;

            }
            else
            {
                // Starts the store transaction for the logged-in account. Both outcomes clear the
                // flag before notifying the caller, so a callback may start another purchase.
                SDKWrapper.Instance.IAPWithSid("1", (string) loginData["account"] , productId, "Hello", 
                                               (string resultMsg)=>{
                                                    // Each successful purchase logs an event carrying
                                                    // the product price, and success then receives null
                                                    // rather than a sync model.
                                                    SDKWrapper.Instance.LogEvents("ican_firstpay", "ican_firstpay", product.Price);
                                                    mIsRunning = false;
                                                    success(null);
                                                    
                                                }                                    
                                               , (string failedResultMsg)=>{
                                                    mIsRunning = false;
                                                    cancel(failedResultMsg);
                                                     
                                                }
                                              
                                            );
            }


        }


        /// <summary>
        /// Forwards the birth year and month to SakashoBirthday and drops the response data, so
        /// success only signals completion.
        /// </summary>
        public static void SetBirthdayToSakasho(int birthYear, int birthMonth, System.Action success, System.Action<SakashoError> failure)
        {
            SakashoBirthday.SetBirthday(birthYear, birthMonth, (string data) =>
            {
                success();
            }, (SakashoError sakashoError) => {
                failure(sakashoError);
            });
        }

        /// <summary>
        /// Collects every product page for label into ary. Each page holds up to 20 items and is
        /// appended, then next_page is followed recursively until it reads 0; only then is success
        /// called with the filled array. A failure on any page stops the paging and leaves the
        /// earlier pages in ary.
        /// </summary>
        private static void GetPurchaseList(int label, JSONArray ary, int page = 1, System.Action<JSONArray> success = null, System.Action<SakashoError> failure = null)
        {
            var criteria = new SakashoProductCriteria(2) {
                Label = label,
                ProductType = 0
            };
            SakashoPayment.GetProducts(criteria, page, 20, (string data) => {
                var response = JSON.Parse(data);
            
                var products = response["products"].AsArray;
                for(var i = 0; i < products.Count; i++)
                {
                    ary.Add(products[i]);
                }

                var nextPage = response["next_page"].AsInt;
                if(nextPage != 0)
                {
                    GetPurchaseList(label, ary, nextPage, success, failure);
                }
                else if(success != null)
                {
                    success(ary);
                }
            }, (SakashoError sakashoError) => {
                if(failure != null)
                {
                    failure(sakashoError);
                }
            });
        }

        /// <summary>
        /// Answers synchronously with NOT_REGISTERED and sends no request.
        /// </summary>
        public static void GetSakashoAgeZone(System.Action<PurchaseAgeZone> success, System.Action<SakashoError> failure)
        {
           
            success(PurchaseAgeZone.NOT_REGISTERED);
        }

        private static void RetrieveSaleList(System.Action<ImmutablePurchaseSaleListModel> success, System.Action<APIError> failure)
        {
            var api = new PurchaseSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutablePurchaseSaleListModel list) => {
                success(list);
            }, (AppAPI sender, APIError error) => {
                failure(error);
            });
            api.Send();
        }

        /// <summary>
        /// Shares the purchase flag, so a check made during a purchase returns false at once. Once
        /// the status request completes, the callback receives false whether the request succeeded
        /// or failed.
        /// </summary>
        public static void CheckPurchassingStatus(System.Action<bool> callback)
        {
            if(mIsRunning)
            {
                callback(false);
                return;
            }

            mIsRunning = true;
            SakashoPayment.GetPurchasingStatus((string data) => {
                mIsRunning = false;
                callback(false);
            }
            , (SakashoError sakashoError) =>{
                mIsRunning = false;
                callback(false);
            });
        }

        /// <summary>
        /// Asks the payment service to recover a pending purchase. If there is a last balance, it
        /// is synced to the server and success gets true; otherwise success gets false. A call made
        /// while the flag is set also yields false.
        /// </summary>
        public static void Recovery(System.Action<bool> success, System.Action<SakashoError> sakashoFailure, System.Action<APIError> syncFailure)
        {
            if(mIsRunning)
            {
                success(false);
                return;
            }

            mIsRunning = true;
            SakashoPayment.Recover((string response) => {
                ImmutableSakashoRecoveryModel recovery = new ImmutableSakashoRecoveryModel(response);
                if (recovery.LastBalance != null)
                {
                    // 超課金アプリにレストアの未処理、ステータス未購入の時があるのでSYNC失敗時はAPIエラー出して終了にする
                    SyncPurchase(null, recovery.LastBalance, (ImmutablePurchaseSyncModel syncData) =>
                    {
                        mIsRunning = false;
                        success(true);
                    }, 
                    (APIError apiError) => {
                        mIsRunning = false;
                        syncFailure(apiError);

                    }
                    );
                }
                else
                {
                    mIsRunning = false;
                    success(false);
                }
            }, (SakashoError sakashoError) =>
                {
                    mIsRunning = false;
                    sakashoFailure(sakashoError);
                }
                );
        }

        /// <summary>
        /// Reports whether the sync request saved in UserPrefs passes PurchaseSyncAPI validation;
        /// the saved value is read but not changed.
        /// </summary>
        public static bool CheckUncompletePurchaseSync()
        {
            JSONNode requestParams = UserPrefs.UncompletePurchaseSyncJSON;
            return PurchaseSyncAPI.ValidateRequestParams(requestParams);
        }

        public static void SyncUncompletePurchase(System.Action<ImmutablePurchaseSyncModel> success, System.Action<APIError> failure)
        {
            JSONNode requestParams = UserPrefs.UncompletePurchaseSyncJSON;
            // A missing saved request counts as success with a null model, so callers treat
            // nothing-to-sync the same as a finished sync.
            if (requestParams == null)
            {
                success(null);
                return;
            }
            // A saved request that fails validation is deleted rather than sent, so later checks
            // stop reporting it.
            if (!PurchaseSyncAPI.ValidateRequestParams(requestParams))
            {
                UserPrefs.DeleteUncompletePurchaseSyncJSON();
                success(null);
                return;
            }

            SyncPurchase(requestParams, (ImmutablePurchaseSyncModel sync) => {
                success(sync);
            }, (APIError apiError) => {
                failure(apiError);
            });
        }

        /// <summary>
        /// Turns a recovered balance into request params. Without a product the price is sent as 0,
        /// which is the case for Recovery because it passes null.
        /// </summary>
        private static void SyncPurchase(ImmutablePurchaseProductModel product, ImmutableSakashoBalanceModel balance, System.Action<ImmutablePurchaseSyncModel> success, System.Action<APIError> failure)
        {
            // A null balance skips the server call and succeeds with null.
            if(balance == null)
            {
                success(null);
                return;
            }
            JSONClass requestParams = PurchaseSyncAPI.CreateRequestParams(balance.ProductId, balance.Name, (product == null) ? 0 : product.Price, balance.Paid);

            SyncPurchase(requestParams, success, failure);
        }

        private static void SyncPurchase(JSONNode requestParams, System.Action<ImmutablePurchaseSyncModel> success, System.Action<APIError> failure)
        {
            // The request is saved before sending, so if no response arrives
            // SyncUncompletePurchase can resend the same params later.
            UserPrefs.UncompletePurchaseSyncJSON = requestParams;

            PurchaseSyncAPI api = new PurchaseSyncAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutablePurchaseSyncModel syncData) => {
                // On success the saved request is removed and the user's state is updated with the
                // result before the caller is told.
                UserPrefs.DeleteUncompletePurchaseSyncJSON();
                UserManager.Instance.SyncPurchaseResult(syncData);
                success(syncData);
            }, (AppAPI sender, APIError apiError) => {
                // If the status says this sync can never succeed, the saved request is dropped so
                // it is not retried, and user data is refetched before the error is passed on. Any
                // other error keeps the saved request for a later retry.
                if (APIStatusHelper.IsImpossiblePurchaseSync(apiError.Status))
                {
                    UserPrefs.DeleteUncompletePurchaseSyncJSON();
                    RetrieveUserData(() => {
                        failure(apiError);
                    });
                }
                else
                {
                    failure(apiError);
                }
            });
            api.Send(requestParams);
        }

        /// <summary>
        /// Refetches user data and calls callback when the fetch finishes, whatever API error the
        /// fetch reports.
        /// </summary>
        private static void RetrieveUserData(System.Action callback)
        {
            UserManager.Instance.RetrieveUserData((APIError apiError) => {
                callback();
            }, false);
        }

        /// <summary>
        /// Busy flag shared by purchase, status check and recovery; it is static, so it spans every
        /// caller, and the sync methods never read or set it.
        /// </summary>
        private static bool mIsRunning = false;
        private static System.Action<IAlert, int> hep;
    }
}
