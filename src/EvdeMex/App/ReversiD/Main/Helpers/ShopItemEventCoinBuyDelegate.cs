/*
 * Runs purchases in an event-coin shop, paid from the EventCoinModel given at construction.
 * SelectShopItem splits items by whether they implement IShopItemCard. Cards are bought one at a
 * time after the class, coin and box-slot checks and a confirm alert. Other items get a
 * single-unit coin check and then a count-input alert. Each accepted choice leads to BuyShopItem.
 * It checks again, also enforces the item's remaining purchase count, locks MainScene and sends
 * one request to the event-coin endpoint. OnSuccess or OnAPIError then unlocks the scene.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public class ShopItemEventCoinBuyDelegate
    {

        /// <summary>
        /// Called after a successful purchase with the item, count and server result; null after
        /// Destroy.
        /// </summary>
        private Action<IShopItem, int,ShopBuyResultModel> mBuySuccessCallback;

        private AppViewController mTargetController;

        /// <summary>
        /// Supplies the balance, coin id and coin name. It is read as it stands at each check and
        /// is never changed by this class.
        /// </summary>
        private EventCoinModel mEventCoin;

        public ShopItemEventCoinBuyDelegate(AppViewController controller, EventCoinModel eventCoin, Action<IShopItem, int, ShopBuyResultModel> successCallback)
        {
            this.mTargetController = controller;
            this.mEventCoin = eventCoin;
            this.mBuySuccessCallback = successCallback;
        }

        public void Destroy()
        {
            // mEventCoin is kept, so a reply that is still in flight still shows the coin name in
            // its alert, but it reaches no callback.
            this.mTargetController = null;
            this.mBuySuccessCallback = null;
        }

        public void SelectShopItem(IShopItem shopItem)
        {
            // Cards are told apart by interface, not by GetItemType. Neither path checks the sale
            // state.
            if (shopItem is IShopItemCard) {
                var card = shopItem as IShopItemCard;
                int buyCount = 1;
                if (!this.ValidateCard(card, buyCount)) { return; }


                this.ShowConfirmBuyCardAlert(card, buyCount);

            } else {
                // Only one unit's price is checked before the count is chosen; BuyShopItem checks
                // the full total.
                if(!this.ValidateRequiredCoinCount(shopItem.CurrentPrice)) {return;}
                this.ShowShopItemCountInputAlert(shopItem);
            }
        }

        #region Validate

        private bool ValidateRemainCount(IShopItem shopItem, long purchasingCount)
        {
            // A negative RemainCount means there is no limit. Example: a RemainCount of 2 with a
            // purchase of 3 fails with the limit alert, and a RemainCount of 0 blocks any
            // purchase.
            if (shopItem.RemainCount < 0) { return true; }
            if (shopItem.RemainCount < purchasingCount)
            {
                Alert.Create(CameraHelper.AlertLayer, AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_NOT), "超過可交換上限次數。", null, "關閉", "sfx_sys005");
                return false;
            }
            return true;
        }

        private bool ValidateRequiredCoinCount(long requiresCoin)
        {
            // Example: an EventCoin of 80 against a price of 100 fails and shows the shortage
            // alert with the coin's name.
            if(this.mEventCoin.EventCoin < requiresCoin)
            {
                AlertsFactory.CreateCantBuyShortEventCoin(CameraHelper.AlertLayer, this.mEventCoin.CoinName);
                return false;
            }
            return true;
        }

        private bool ValidateCard(IShopItemCard card, int count)
        {
            // Checks stop at the first failure. The box-slot check comes last because it may start
            // a purchase from its prompt.
            if (!this.ValidateNeedClassId(card))
            {
                return false;
            }
            if (!this.ValidateRequiredCoinCount(card.CurrentPrice * count))
            {
                return false;
            }
            if (!this.ValidateMaxBoxSlot(card, count))
            {
                return false;
            }
            return true;
        }

        private bool ValidateNeedClassId(IShopItemCard card)
        {
            if (UserManager.Instance.User.ClassMatch.LastHighestClassId < card.NeedClassId)
            {
                AlertsFactory.CreateCantBuyNotReachClass(CameraHelper.AlertLayer, card.Name, card.NeedClassName);
                return false;
            }
            return true;
        }

        private bool ValidateMaxBoxSlot(IShopItemCard card, int count)
        {
            // A card that would go into a box over its limit opens the controller's prompt. If
            // slots are added, it goes straight to BuyShopItem, which repeats every check,
            // including the remaining count.
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot && card.Card.CardType != StaticData.Instance.ReinforceCardType)
            {
                if (this.mTargetController != null)
                {
                    this.mTargetController.ConfirmMaxBoxSlot((added) =>
                    {
                        if (added)
                        {
                            this.BuyShopItem(card, count);
                        }
                    });
                }
                return false;
            }
            else if (UserManager.Instance.User.IsOverMaxReinforceBoxSlot && card.Card.CardType == StaticData.Instance.ReinforceCardType)
            {
                if (this.mTargetController != null)
                {
                    this.mTargetController.ConfirmMaxBoxSlot((added) =>
                    {
                        if (added)
                        {
                            this.BuyShopItem(card, count);
                        }
                    });
                }

                return false;
            }
            return true;
        }

        #endregion

        private void OnAPIError(APIError apiError)
        {
            MainScene.Instance.Unlock();

            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
        }

        #region Confirm Buy Card

        private void ShowConfirmBuyCardAlert(IShopItemCard card, int count)
        {
            // The event coin id is passed along with the unit price of one card.
            AlertsFactory.CreateShopItemCardConfirm(CameraHelper.AlertLayer, ShopType.EVENT_COIN, card.Name, card.CurrentPrice, mEventCoin.EventCoinId, (sender, index)=> {
                if (sender.IsSelectPositive)
                {
                    this.BuyShopItem(card, count);
                }
            });
        }
        #endregion

        #region Select Evo Item

        private void ShowShopItemCountInputAlert(IShopItem shopItem)
        {
            // Declared before assignment so the callback can read the choice and Count from the
            // alert; a count of zero or less buys nothing.
            ShopItemInputCountAlert alert = null;
            alert = AlertsFactory.CreateShopItemInputCount(CameraHelper.AlertLayer, MainDefinition.GetName(shopItem.GetItemType()),
                                                                                 shopItem.Name,
                                                                                 shopItem.CurrentPrice, mEventCoin.EventCoinId,
                                                                                 (sender, index) =>
                                                                                             {
                                                                                                 if (alert.IsSelectPositive && alert.Count > 0)
                                                                                                 {
                                                                                                     this.BuyShopItem(shopItem, alert.Count);
                                                                                                 }
                                                                                             });
        }

        #endregion

        #region Buy Evo Item

        private void BuyShopItem(IShopItem shopItem, int buyCount)
        {
            // Re-checks by kind at purchase time, then checks the remaining count, which the
            // select step never does.
            if (shopItem is IShopItemCard) {
                if (!this.ValidateCard(shopItem as IShopItemCard, buyCount)) { return; }
            }else{
                if (!this.ValidateRequiredCoinCount(shopItem.CurrentPrice * buyCount)) { return; }
            }
            if (!this.ValidateRemainCount(shopItem, buyCount)) {return;}

            // The scene stays locked until OnSuccess or OnAPIError unlocks it.
            MainScene.Instance.Lock();
            EventCoinShopBuyGoodsAPI eventCoinShopBuyGoods = new EventCoinShopBuyGoodsAPI(UserManager.Instance.Session);
            eventCoinShopBuyGoods.RegisterCallback((sender, result) =>
            {
                this.OnSuccess(shopItem, buyCount, result);
            }, (sender, apiError) =>
            {
                this.OnAPIError(apiError);
            });
            // The coin id, the goods id and the count together identify the purchase.
            eventCoinShopBuyGoods.Send(this.mEventCoin.EventCoinId, shopItem.CurrentGoodsId, buyCount);
        }

        #endregion

        private void OnSuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
        {
            MainScene.Instance.Unlock();
            AudioManager.PlayAudioEvent ("sfx_sys009");
            // Rewards are merged into the user's data before the alert and the callback run.
            UserManager.Instance.MergeDistRewards(result.DistRewards);
            this.ShowBuySuccessAlert(shopItem, buyCount);
            if (this.mBuySuccessCallback != null)
            {
                this.mBuySuccessCallback(shopItem, buyCount, result);
            }
        }

        private void ShowBuySuccessAlert(IShopItem shopItem, int buyCount)
        {
            AlertsFactory.CreateBuyShopItemCompleted(CameraHelper.AlertLayer, ShopType.EVENT_COIN, shopItem, buyCount, this.mEventCoin.CoinName, null);
        }
    }
}
