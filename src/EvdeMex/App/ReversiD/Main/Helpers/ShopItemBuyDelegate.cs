/*
 * Drives purchases in the reverse-coin and battle-coin shops, from the tap on an item to the
 * server reply. SelectShopItem routes by item type to a select step. That step checks the class,
 * coin balance, card box space and sale window, then opens a confirm or count-input alert. The
 * alert's positive choice calls the matching buy step, which checks again, locks MainScene and
 * sends the purchase request. The reply passes through CompleteBuy or OnAPIError, and both unlock
 * the scene. Owners listen through the public Action fields, and Destroy drops the controller and
 * every listener.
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
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// The shop type fixed at construction decides which balance the coin check reads and which
    /// card endpoint BuyCard uses.
    /// </summary>
    public class ShopItemBuyDelegate
    {
        /// <summary>
        /// Raised after a successful purchase with the item, the count bought and the server
        /// result, one field per item type; a null field is skipped.
        /// </summary>
        public Action<IShopItem, int, ShopBuyResultModel> EvoItemBuySuccess;
        public Action<IShopItem, int, ShopBuyResultModel> CardBuySuccess;
        public Action<IShopItem, int, ShopBuyResultModel> EventBuySuccess;
        /// <summary>
        /// Raised when the user dismisses an alert saying the item's sale state changed, so the
        /// owner can rebuild the listing.
        /// </summary>
        public Action SaleStateChanged;

        /// <summary>
        /// Used to close the shop modal and to ask for more box slots; null after Destroy.
        /// </summary>
        private AppViewController mTargetController;

        private ShopType mShopType;

        public ShopItemBuyDelegate(ShopType shopType, AppViewController controller)
        {
            this.mShopType = shopType;
            this.mTargetController = controller;
        }

        public void Destroy()
        {
            // After this, a reply that is still in flight still unlocks the scene and shows its
            // alert, but no listener is notified.
            this.mTargetController = null;
            this.CardBuySuccess = null;
            this.EvoItemBuySuccess = null;
            this.EventBuySuccess = null;
            this.SaleStateChanged = null;
        }

        public void SelectShopItem(IShopItem shopItem)
        {
            // Item types other than CARD, EVOITEM and EVENT are ignored. The as casts give null
            // when the item does not implement the narrower interface.
            switch (shopItem.GetItemType())
            {
                case ShopItemType.CARD:
                    this.SelectCard(shopItem as IShopItemCard);
                    break;
                case ShopItemType.EVOITEM:
                    this.SelectEvoItem(shopItem);
                    break;
                case ShopItemType.EVENT:
                    this.SelectEvent(shopItem as IShopItemEvent);
                    break;
            }
        }

        #region Validate

        private bool ValidateRequiredCoinCount(long requiresCoin)
        {
            // Shop types other than REVERSE_COIN and BATTLE_COIN skip the balance check and pass.
            switch (this.mShopType)
            {
                case ShopType.REVERSE_COIN:
                    // Example: a balance of 120 against a price of 50 times 3 (150) fails here and
                    // shows the shortage alert.
                    if (UserManager.Instance.User.ReverseCoin < requiresCoin)
                    {
                        // Returns false at once. The alert's positive choice only closes the modal
                        // and opens the card box sale tab; it does not retry the purchase.
                        AlertsFactory.CreateCantBuyShortReverseCoin(CameraHelper.AlertLayer, (sender, index)=> {
                            if (sender.IsSelectPositive)
                            {
                                this.mTargetController.DestroyModal();
                                MainSceneHelper.SelectTab(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
                            }
                        });
                        return false;
                    }
                    break;
                case ShopType.BATTLE_COIN:
                    if (UserManager.Instance.User.BattleCoin < requiresCoin)
                    {
                        AlertsFactory.CreateCantBuyShortBattleCoin(CameraHelper.AlertLayer);
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// The checks run in this order and stop at the first failure, so only one alert shows. The
        /// box-slot check comes last because it may start a purchase from its own prompt.
        /// </summary>
        private bool ValidateCard(IShopItemCard card, int count)
        {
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
            // A card whose NeedClassId equals the user's highest class reached passes; only a
            // higher requirement blocks it.
            if (UserManager.Instance.User.ClassMatch.LastHighestClassId < card.NeedClassId)
            {
                AlertsFactory.CreateCantBuyNotReachClass(CameraHelper.AlertLayer, card.Name, card.NeedClassName);
                return false;
            }
            return true;
        }

        private bool ValidateMaxBoxSlot(IShopItemCard card, int count)
        {
            // Reinforce cards count against the reinforce box and all other cards against the
            // normal box, so only the box the card would go into matters.
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot && card.Card.CardType != StaticData.Instance.ReinforceCardType)
            {
                if (this.mTargetController != null)
                {
                    // The purchase goes ahead from the controller's prompt only if slots were
                    // added. BuyCard then runs ValidateCard again, so a box still over its limit
                    // prompts once more. With no controller, the check simply fails.
                    this.mTargetController.ConfirmMaxBoxSlot((added) =>
                    {
                        if (added)
                        {
                            this.BuyCard(card, count);
                        }
                    });
                }
                // False stops the select flow even while the prompt is shown, so no confirm alert
                // opens on top of it.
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
                            this.BuyCard(card, count);
                        }
                    });
                }
                return false;
            }
            return true;
        }

        private bool ValidateSaleState(IShopItem shopModel)
        {
            // Either flag means the sale state changed since the listing was built. The alert's
            // dismissal raises SaleStateChanged, and the purchase is not attempted.
            if (shopModel.IsSaleCloseFromOpenState)
            {
                this.ShowOutOfSaleTimeAlert();
                return false;
            }

            if (shopModel.IsSaleOpenFromCloseState)
            {
                this.ShowEnterSaleAlert();
                return false;
            }
            return true;
        }

        #endregion

        #region Select Item

        private void SelectCard(IShopItemCard card)
        {
            // Cards are bought one at a time from this flow.
            int buyCount = 1;
            // Card checks run before the sale-state check. If the box-slot prompt leads to a
            // purchase, BuyCard is called directly, without the sale-state check or the confirm
            // alert.
            if (!this.ValidateCard(card, buyCount)) { return; }
            if (!this.ValidateSaleState(card)) { return; }

            this.ShowConfirmShopItemCardAlert(card, buyCount);
        }

        private void ShowConfirmShopItemCardAlert(IShopItemCard card, int count)
        {
            // Shows the unit price. The null fills the slot where the event-coin delegate passes
            // its coin id.
            AlertsFactory.CreateShopItemCardConfirm(CameraHelper.AlertLayer, this.mShopType, card.Name, card.CurrentPrice, null, (sender, index)=> {
                if (sender.IsSelectPositive)
                {
                    this.BuyCard(card, count);
                }
            });
        }

        private void ShowOutOfSaleTimeAlert()
        {
            AlertsFactory.CreateBuyCardSaleError(CameraHelper.AlertLayer, (sender, index) =>
            {
                if (this.SaleStateChanged != null)
                {
                    this.SaleStateChanged();
                }
            });
        }

        private void ShowEnterSaleAlert()
        {
            AlertsFactory.CreateBuyCardSaleEnter(CameraHelper.AlertLayer, (sender, index) =>
            {
                if (this.SaleStateChanged != null)
                {
                    this.SaleStateChanged();
                }
            });
        }

        #endregion

        #region Buy Card

        private void BuyCard(IShopItemCard shopItem, int buyCount)
        {
            // Checks again because BuyCard is reached later, from an alert or the box-slot prompt,
            // and the state checked in the select step may have changed by then.
            if (!this.ValidateCard(shopItem, buyCount)) { return; }

            // The scene stays locked until CompleteBuy or OnAPIError unlocks it.
            MainScene.Instance.Lock();
            // The shop type picks the endpoint. Both requests send the goods id and count and
            // share the same reply handling.
            switch (this.mShopType)
            {
                case ShopType.REVERSE_COIN:
                    ReverseCoinShopBuyCardAPI reverseCoinShop = new ReverseCoinShopBuyCardAPI(UserManager.Instance.Session);
                    reverseCoinShop.RegisterCallback((sender, result) =>
                    {
                        this.CompleteBuy(shopItem, buyCount, result);
                    }, (sender, apiError) =>
                    {
                        this.OnAPIError(apiError);
                    });
                    reverseCoinShop.Send(shopItem.CurrentGoodsId, buyCount);
                    break;
                case ShopType.BATTLE_COIN:
                    BattleCoinShopBuyCardAPI battleCoinShop = new BattleCoinShopBuyCardAPI(UserManager.Instance.Session);
                    battleCoinShop.RegisterCallback((sender, result) =>
                    {
                        this.CompleteBuy(shopItem, buyCount, result);
                    }, (sender, apiError) =>
                    {
                        this.OnAPIError(apiError);
                    });
                    battleCoinShop.Send(shopItem.CurrentGoodsId, buyCount);
                    break;
            }
        }

        #endregion

        #region Select Evo Item

        private void SelectEvoItem(IShopItem shopItem)
        {
            // Sale state is checked first here, then the balance for a single unit, before any
            // count is known.
            if (!this.ValidateSaleState(shopItem)) { return; }
            if (!this.ValidateRequiredCoinCount(shopItem.CurrentPrice)) { return; }

            this.ShowShopItemEvoItemCountInputAlert(shopItem);
        }

        private void ShowShopItemEvoItemCountInputAlert(IShopItem shopItem)
        {
            // Declared before assignment so the callback can read the choice and Count from the
            // alert. The callback runs on a user choice, after alert has been assigned.
            ShopItemInputCountAlert alert = null;
            alert = AlertsFactory.CreateShopItemInputCount(CameraHelper.AlertLayer, MainDefinition.GetName(shopItem.GetItemType()),
                                                                                 shopItem.Name,
                                                                                 shopItem.CurrentPrice, null,
                                                                                 (sender, index) =>
                                                             {
                                                                 // A count of zero or less buys nothing.
                                                                 if (alert.IsSelectPositive && alert.Count > 0)
                                                                 {
                                                                     this.BuyEvoItem(shopItem, alert.Count);
                                                                 }
                                                             });
        }

        #endregion

        #region Buy Evo Item

        private void BuyEvoItem(IShopItem shopItem, int buyCount)
        {
            // Example: a CurrentPrice of 30 and a count of 4 require 120 of the balance that
            // mShopType selects.
            if (!this.ValidateRequiredCoinCount(shopItem.CurrentPrice * buyCount)) { return; }

            MainScene.Instance.Lock();
            // Evo items always use the reverse-coin evo item endpoint, whatever the shop type.
            ReverseCoinShopBuyEvoItemAPI reverseCoinShop = new ReverseCoinShopBuyEvoItemAPI(UserManager.Instance.Session);
            reverseCoinShop.RegisterCallback((sender, result) =>
            {
                this.CompleteBuy(shopItem, buyCount, result);

            }, (sender, apiError) =>
            {
                this.OnAPIError(apiError);
            });
            reverseCoinShop.Send(shopItem.CurrentGoodsId, buyCount);
        }

        #endregion

        #region Select Event

        private void SelectEvent(IShopItemEvent targetEvent)
        {
            if (!this.ValidateSaleState(targetEvent)) { return; }
            if (!this.ValidateRequiredCoinCount(targetEvent.CurrentPrice)) { return; }

            // Events are bought one at a time.
            this.ShowConfirmBuyEventAlert(targetEvent, 1);
        }

        private void ShowConfirmBuyEventAlert(IShopItemEvent targetEvent, int count)
        {
            AlertsFactory.CreateBuyEventConfirm(CameraHelper.AlertLayer, targetEvent.TitleForAlert,
                                                                                 targetEvent.CurrentPrice, (sender, index)=> {
                if (sender.IsSelectPositive)
                {
                    this.BuyEvent(targetEvent, count);
                }
            });
        }

        #endregion

        #region Buy Event

        private void BuyEvent(IShopItemEvent shopItem, int buyCount)
        {
            if (!this.ValidateRequiredCoinCount(shopItem.CurrentPrice * buyCount)) { return; }

            MainScene.Instance.Lock();
            ReverseCoinShopBuyEventAPI reverseCoinShop = new ReverseCoinShopBuyEventAPI(UserManager.Instance.Session);
                        reverseCoinShop.RegisterCallback((sender, result) =>
                                                         {
                                                             this.CompleteBuy(shopItem, buyCount, result);

                                                         }, (sender, apiError) =>
                                                         {
                                                             this.OnAPIError(apiError);
                                                         });
            reverseCoinShop.Send(shopItem.CurrentGoodsId, buyCount);
        }

        #endregion

        #region Complete Buy


        private void CompleteBuy(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
        {
            // Releases the Lock taken before the request was sent.
            MainScene.Instance.Unlock();
            AudioManager.PlayAudioEvent("sfx_sys009");
            // Rewards from the reply are merged into the user's data before any alert or listener
            // runs.
            UserManager.Instance.MergeDistRewards(result.DistRewards);
            switch (shopItem.GetItemType())
            {
                case ShopItemType.CARD:
                    this.ShowCompleteBuyAlert(shopItem, buyCount);
                    if (this.CardBuySuccess != null)
                    {
                        this.CardBuySuccess(shopItem, buyCount, result);
                    }
                    break;
                case ShopItemType.EVOITEM:
                    this.ShowCompleteBuyAlert(shopItem, buyCount);
                    if (this.EvoItemBuySuccess != null)
                    {
                        this.EvoItemBuySuccess(shopItem, buyCount, result);
                    }
                break;
                case ShopItemType.EVENT:
                    this.ShowCompleteBuyEventAlert(shopItem as IShopItemEvent, buyCount);
                    // Drops the cached "VS_CPU" entry so later reads of that key do not return
                    // data from before this purchase.
                    APICacheTable.Unset("VS_CPU");
                    if (this.EventBuySuccess != null)
                    {
                        this.EventBuySuccess(shopItem, buyCount, result);
                    }
                    break;
            }
        }

        private void ShowCompleteBuyAlert(IShopItem shopItem, int buyCount)
        {
            AlertsFactory.CreateBuyShopItemCompleted(CameraHelper.AlertLayer, this.mShopType, shopItem, buyCount, null, null);
        }

        private void ShowCompleteBuyEventAlert(IShopItemEvent targetEvent, int buyCount)
        {
            // Shows the total price, for example 200 times 1 shows 200. The positive choice closes
            // the modal and opens the VS CPU top for the purchased event's battle.
            AlertsFactory.CreateBuyEventCompleted(CameraHelper.AlertLayer, targetEvent.TitleForAlert,
                                                                                 targetEvent.CurrentPrice * buyCount, (sender, index)=> {
                if (sender.IsSelectPositive)
                {
                    this.mTargetController.DestroyModal();
                    NavigationOptions options = new NavigationOptions();
                    options.BattleId = targetEvent.BattleId;
                    MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, Content.VS_CPU_TOP, options); 
                }
            });
        }

        #endregion

        private void OnAPIError(APIError apiError)
        {
            // Releases the scene Lock taken before the request, then shows the server error with a
            // single close button.
            MainScene.Instance.Unlock();

            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
        }
    }
}
