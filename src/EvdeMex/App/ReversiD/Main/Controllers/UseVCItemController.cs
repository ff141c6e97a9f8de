/*
 * Runs the flow for spending the user's VC on one item as a single serial coroutine. The steps
 * load the item list if none was given, check that the item is available, ask for confirmation,
 * make sure the VC balance covers the price (offering a purchase if not), send the use request and
 * report success. Each step waits by yielding until a flag is set from a callback. Failure paths
 * unlock the stage, stop the coroutine and report false at most once. Success shows a result alert
 * and then reports true. The stage is locked during requests and unlocked while alerts wait for
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class UseVCItemController : AppViewController 
    {
        /// <summary>
        /// The controller shows itself as soon as it is built. The work starts only when
        /// StartUseItem is called.
        /// </summary>
        public UseVCItemController(DisplayObjectContainer container) : base(container) {
            Appear(false);
        }

        #region properties:
        public StaminaRecoveryReason StaminaRecoveryReason { get; set; }
        #endregion

        #region private field:
        private ImmutableVCItemListModel mVCItemList;
        private VCItemId mItemId;
        /// <summary>
        /// Fires at most once: Success and Fail both clear it after calling it, and Destroy clears
        /// it so nothing is reported afterwards.
        /// </summary>
        private Action<bool> mCompleteCallback;
        private Action mProgressCallback;
        private Routine mInitRoutine;
        /// <summary>
        /// Survives Retry, so a restarted flow skips the confirmation the user already gave.
        /// </summary>
        private bool mIsConfirmed;
        #endregion
 
        #region public function:
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);
        }
        
        public override void Disappear(bool animated) {
            base.Disappear(animated);
        }
        
        public override void Destroy() { 
            mCompleteCallback = null;
            UnityUtils.StopCoroutine(mInitRoutine);
            base.Destroy();
        }
        
        /// <summary>
        /// Passing a non-null list skips the fetch. The stage stays locked until a step needs user
        /// input.
        /// </summary>
        public void StartUseItem(ImmutableVCItemListModel vcImteList, VCItemId itemId, Action<bool> completeCallback, Action progressCallback = null) {
            mVCItemList = vcImteList;
            mItemId = itemId;
            mCompleteCallback = completeCallback;
            mProgressCallback = progressCallback;
            LockStage();
            
            mInitRoutine = Routine.Serial(new IEnumerator[] {
                RetrieveVCItemList(),
                CheckAvailableItem(),
                ConfirmUseItem(),
                CheckStarPiece(),
                UseItem(),
                Routine.Func(() => { Success(); })
            });
            UnityUtils.StartCoroutine(mInitRoutine);
        }
        #endregion

        #region private function:
        /// <summary>
        /// Restarts the whole chain with the same list, item and completion callback. The list is
        /// already loaded and mIsConfirmed is still set, so the rerun goes straight to the
        /// availability and balance checks. The progress callback is not passed again, so it is
        /// null after a retry.
        /// </summary>
        private void Retry(){
            UnityUtils.StopCoroutine(mInitRoutine);
            StartUseItem(mVCItemList, mItemId, mCompleteCallback);
        }

        private IEnumerator RetrieveVCItemList() {
            bool isDone = mVCItemList != null;
            if (!isDone) {
                var cache = new VCItemListAPICache();
                cache.Retrieve (
                    (items)=>{mVCItemList = items; isDone = true;},
                    (apiError) => {
                        UnlockStage();
                        AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert,index) => {
                            Fail();
                        }, "關閉");
                    });
            }
            
            while(!isDone) {
                yield return null;
            }
        }

        private IEnumerator CheckAvailableItem(){
            bool avaliable = mVCItemList.GetItemById(mItemId).Available;
            if(!avaliable) {
                UnlockStage();
                AlertsFactory.CreateUnavailableItem(mContainer_mc.stage,(alert, index)=>{
                    Fail();
                });
                // Stops the chain at once so no later step runs behind the alert. Fail runs when
                // the alert closes.
                mInitRoutine.Stop();
            }
            yield return true;
        }

        private IEnumerator ConfirmUseItem(){
            // The stage is unlocked even when the user has already confirmed, and it is locked
            // again after the wait.
            UnlockStage();
        
            if (!mIsConfirmed) {
                // Declining calls Fail, which stops the coroutine, so the wait below never resumes
                // while mIsConfirmed is false.
                ShowConfirmAlert((isContinue)=>{
                    if (!isContinue){
                        Fail();
                    }
                    mIsConfirmed = isContinue;
                });
            }
            
            while(!mIsConfirmed) {
                yield return null;
            }
            
            LockStage();
        }

        /// <summary>
        /// Picks the confirmation alert by item kind, and each alert routes its choice through
        /// SelectConfirmAlert.
        /// </summary>
        private void ShowConfirmAlert(Action<bool> callback){
            var stage = mContainer_mc.stage;
            var item = mVCItemList.GetItemById(mItemId);
            int price = item.Price;

            switch(mItemId){
                case VCItemId.RECOVERY:
                    AlertsFactory.CreateRecoveryStaminaConfirm(stage,price,StaminaRecoveryReason,(alert, index)=>{
                        SelectConfirmAlert(alert, callback);
                        }
                    );
                    break;
                case VCItemId.ADDCARDBOXSLOT:
                    AlertsFactory.CreateAddCardBoxConfirm(stage, price, 5, UserManager.Instance.User.CurrentNormalCard, 
                        UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot, (alert, index) => {
                            SelectConfirmAlert(alert, callback);
                    });
                    break;
                case VCItemId.CONTINUEGAME:
                    AlertsFactory.CreateContinueGameConfirm(stage, price, UserManager.Instance.User.VC, (alert, index)=>{
                        SelectConfirmAlert(alert, callback);
                        }
                    );
                    break;
                default:
                    break;
            }
        }

        private IEnumerator CheckStarPiece() {
            var item = mVCItemList.GetItemById(mItemId);
            bool haveEnough = item.Price <= UserManager.Instance.User.VC;
            if(!haveEnough) {
                UnlockStage();
                // Example: a price of 30 with a balance of 12 gives a shortVC of 18, which the
                // alert shows.
                int shortVC = item.Price - (UserManager.Instance.User.VC); 
                AlertsFactory.CreateShortStarPiece(mContainer_mc.stage, shortVC, (alert, index) => {
                    if(alert.IsSelectPositive){
                        // After a completed purchase the balance is read again. If it now covers
                        // the price, the captured haveEnough turns true and the wait below ends.
                        // Otherwise Retry restarts the chain.
                        PurchaseVC((purchased) => {
                            if(purchased) {
                                haveEnough = item.Price <= UserManager.Instance.User.VC;
                                if(!haveEnough){
                                    Retry();
                                }
                            } else {
                                Fail();
                            }
                            
                        });
                    }else{
                        Fail();
                    }
                });
            }
            
            while(!haveEnough) {
                yield return false;
            }
            
            LockStage();
        }

        private void PurchaseVC(Action<bool> closeCallback){
            // Declared before construction so the close callback can destroy this same controller
            // after passing on the purchase result.
            PurchaseNavigationController controller = null;
            controller = new PurchaseNavigationController(mContainer_mc.stage, true, false, null,  (purchased, toContent) => {
                closeCallback(purchased);
                controller.Destroy();
            });
            controller.Appear(true);
        }

        private IEnumerator UseItem() {
            LockStage();
            
            bool isDone = false;
            // Only a non-null result ends the wait. An error shows an alert whose close calls
            // Fail.
            UserManager.Instance.UseVCItem(mItemId, (result, apiError)=> {
                if(result != null) {
                    isDone = true;
                }else{
                    UnlockStage();
                    AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert,index) => {
                        Fail();
                    }, "關閉");
                }
            });

            while(!isDone) {
                yield return false;
            }
        }

        /// <summary>
        /// Runs as the last step of the chain. The progress callback fires before the result alert,
        /// and true is reported only after that alert closes.
        /// </summary>
        private void Success(){
            if(mProgressCallback != null){
                mProgressCallback();
            }
           
            //awake other responders
            UnlockStage();
            
            UnityUtils.StopCoroutine(mInitRoutine);
            ShowCompleteAlert (() => {
                if(mCompleteCallback == null){
                    return;
                }
                
                mCompleteCallback(true);
                mCompleteCallback = null;  
            });
        }

        private void ShowCompleteAlert(Action closeCallback){
            var stage = mContainer_mc.stage;
            switch(mItemId){
                case VCItemId.RECOVERY:
                    AlertsFactory.CreateRecoveryStamina(stage,(alert, index)=>{closeCallback();});
                    break;
                case VCItemId.ADDCARDBOXSLOT:
                    AlertsFactory.CreateAddCardBox(stage, UserManager.Instance.User.MaxBoxSlot, (alert, index)=>{closeCallback();} );
                    break;
                case VCItemId.CONTINUEGAME:
                    AlertsFactory.CreateContinueGame(stage, (alert, index)=>{closeCallback();});
                    break;
                // Item kinds without a result alert report completion at once.
                default:
                    closeCallback();
                    break;
            }
        }
        
        /// <summary>
        /// Several alerts can lead here. Repeated calls only unlock and stop again, because the
        /// cleared callback reports false just once.
        /// </summary>
        private void Fail(){
            UnlockStage();
            UnityUtils.StopCoroutine(mInitRoutine);
            
            if(mCompleteCallback == null){
                return;
            }

            mCompleteCallback(false);
            mCompleteCallback = null;
        }
        
        private void LockStage(){
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
        }
        
        private void UnlockStage(){
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }
        
        /// <summary>
        /// Choosing the law link shows the law web page modally and reopens the same confirmation
        /// when it closes, so the user still has to decide. Any other button passes the positive or
        /// negative choice to the callback.
        /// </summary>
        private void SelectConfirmAlert(IAlert alert, Action<bool> callback) {
            if(alert.IsSelectLaw){
                PresentModalWebViewController(
                    mContainer_mc.stage, 
                    Content.WEBVIEW_LAW, 
                    null,
                    (param)=>{ShowConfirmAlert(callback);});
            }else {
                callback(alert.IsSelectPositive);
            }
        }
        #endregion
    }
}
