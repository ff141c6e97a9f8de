/*
 * Shows one card's event notification setting and lets the player register or unregister it. Each
 * appearance locks the scene, loads SWF bundles, fetches the card's notification detail and then
 * builds the detail view. That view's callbacks lead to card reference detail, registration, event
 * navigation and shop purchases. Registering or unregistering updates the detail model, updates
 * the list model when one was handed in, and drops several API caches. Cards bought with battle
 * coin are passed to the optional deck validator and evolution check, and UpdateRequired records
 * such a purchase for the modal owner.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EventNotificationDetailViewController : AppViewController
    {
        /// <summary>
        /// Set only in OnBuyCardSuccess, the battle-coin card purchase path. Event-coin and event
        /// purchases leave it unchanged. EventNotificationModalNavigationController reads it on
        /// dismissal.
        /// </summary>
        public bool UpdateRequired { get; private set; }

        private string mCardId;
        /// <summary>
        /// Shared with the list controller that pushed this one. It stays null when the controller
        /// is opened by the modal controller, and then only the detail model is updated.
        /// </summary>
        private NotificationListModel mNotificationList = null;
        private NotificationDetailModel mNotificationDetail = null;
        private EventNotificationDetailView mDetailView_mc = null;
        /// <summary>
        /// Each shop delegate has a single success handler attached: card purchases for battle coin
        /// and event purchases for reverse coin. Both are released in Destroy.
        /// </summary>
        private ShopItemBuyDelegate mShopItemBuyDelegateBattleCoin;
        private ShopItemBuyDelegate mShopItemBuyDelegateReverseCoin;
        /// <summary>
        /// Null unless SetDeckValidator is called. While null, purchased cards are not passed on.
        /// </summary>
        private DeckValidator mDeckValidator = null;
        /// <summary>
        /// Null unless SetEvolutionCheck is called. While null, purchased cards are not passed on.
        /// </summary>
        private MutableEvolutionCheckModel mEvolutionCheck = null;

        public EventNotificationDetailViewController(DisplayObjectContainer container, string cardId)
            : base(container)
        {
            Content = Content.CARD_BOX_EVENT_NOTIFICATION_DETAIL;
            Title = "角色活動通知設定";

            mCardId = cardId;

            mShopItemBuyDelegateBattleCoin = new ShopItemBuyDelegate(ShopType.BATTLE_COIN, this);
            mShopItemBuyDelegateBattleCoin.CardBuySuccess = OnBuyCardSuccess;

            mShopItemBuyDelegateReverseCoin = new ShopItemBuyDelegate(ShopType.REVERSE_COIN, this);
            mShopItemBuyDelegateReverseCoin.EventBuySuccess = OnBuyEventSuccess;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;
            // Unlike the card box top controller, this reload runs on every appearance, and the
            // view is rebuilt from freshly fetched detail.
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveViews();
        }

        public override void Destroy()
        {
            RemoveViews();

            mShopItemBuyDelegateBattleCoin.Destroy();
            mShopItemBuyDelegateReverseCoin.Destroy();

            base.Destroy();
        }

        public void SetNotificationList(NotificationListModel list)
        {
            mNotificationList = list;
        }

        public void SetDeckValidator(DeckValidator deckValidator)
        {
            mDeckValidator = deckValidator;
        }

        public void SetEvolutionCheck(MutableEvolutionCheckModel evolutionCheck)
        {
            mEvolutionCheck = evolutionCheck;
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            StopAppearTask();
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL, LinkageSWF.EVENT_NOTIFICATION, LinkageSWF.COMMON_SKILL_ICON),
                RetrieveDetail(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddViews();
                })
            );
        }

        /// <summary>
        /// Waits until the detail arrives. On an error, waiting is never cleared, so the coroutine
        /// keeps yielding and AddViews is not reached. Instead, the alert's close handler leaves
        /// the screen: a class-undecided status drops the TOP_INFO cache entry and jumps to the
        /// battle top, and any other error goes back.
        /// </summary>
        private IEnumerator RetrieveDetail()
        {
            var waiting = true;
            var api = new NotificationDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, model) =>
            {
                mNotificationDetail = model;
                waiting = false;
            }, (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                {
                    if (apiError.Status == APIStatus.ERRORS_NOTIFICATION_CLASSUNDECIDED)
                    {
                        APICacheTable.Unset("TOP_INFO");
                        Navigate(Content.BATTLE_TOP);
                    }
                    else
                    {
                        Back();
                    }
                }, "關閉");
            });
            api.Send(mCardId);

            while (waiting)
            {
                yield return null;
            }
        }

        private void AddViews()
        {
            AddDetailView();
        }

        private void RemoveViews()
        {
            RemoveDetailView();
        }

        private void AddDetailView()
        {
            mDetailView_mc = new EventNotificationDetailView(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR,
                mNotificationDetail,
                OnSelectBaseCard,
                OnSelectNotification,
                OnSelectListEvent,
                OnSelectListCard);

            // Applies the initial card and status. The same call refreshes the view after
            // registration changes.
            mDetailView_mc.Update(mNotificationDetail.Card, mNotificationDetail.Status);
            mView_mc.addChild(mDetailView_mc);
        }

        private void RemoveDetailView()
        {
            if (mDetailView_mc == null)
            {
                return;
            }

            mDetailView_mc.Destroy();
            mView_mc.removeChild(mDetailView_mc);
            mDetailView_mc = null;
        }

        /// <summary>
        /// The long-touch flag is ignored, so both kinds of tap open the reference detail.
        /// </summary>
        private void OnSelectBaseCard(bool isLongtouch)
        {
            PresentReferenceCardDetail(mNotificationDetail.Card.Id);
        }

        private void OnSelectNotification()
        {
            // Registering is refused when the limit is reached, but a registered card can always
            // be unregistered. For example, with Status.IsLimit true, an unregistered card shows
            // the limit alert while a registered card goes on to unregister.
            if (!mNotificationDetail.Card.IsNotificationRegistered && mNotificationDetail.Status.IsLimit)
            {
                ShowReachLimitAlert();
            }
            else
            {
                var toRegister = !mNotificationDetail.Card.IsNotificationRegistered;
                // The warning appears only when registering a card that has listed events. Only
                // the positive choice continues; any other choice leaves the setting unchanged.
                if (toRegister && mNotificationDetail.Events.Count > 0)
                {
                    AlertsFactory.CreateEventNotificationRegisterWarning(CameraHelper.AlertLayer, (sender, index) =>
                    {
                        if (sender.IsSelectPositive)
                        {
                            StartRegisterTask(toRegister);
                        }
                    });
                }
                else
                {
                    StartRegisterTask(toRegister);
                }
            }
        }

        private void StartRegisterTask(bool toRegister)
        {
            MainScene.Instance.Lock(true);
            // Runs through RunAppearTask without first calling StopAppearTask.
            RunAppearTask(
                RetriveSetNotification(toRegister),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    ShowCompleteAlertIfRequired();
                })
            );
        }

        /// <summary>
        /// On success, the new status goes into the detail. SetNotificationTime becomes the current
        /// API clock time when registering and 0 when unregistering. The shared list model, if
        /// present, gets the same card and status. The VS_CPU, VS_PLAYER and QUEST cache entries
        /// are then dropped. On an error, the scene is unlocked and the task stopped before the
        /// completion alert step, and only the error alert is shown.
        /// </summary>
        private IEnumerator RetriveSetNotification(bool toRegister)
        {
            var waiting = true;
            var api = new NotificationSetNotificationAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, status) =>
                    {
                        mNotificationDetail.UpdateStatus(status);
                        // The detail's card is used as a NotificationCardModel so that its
                        // registration time can be written.
                        var card = mNotificationDetail.Card as NotificationCardModel;
                        card.SetNotificationTime = toRegister ? APIClock.Instance.Now : 0d;
                        if (mNotificationList != null)
                        {
                            mNotificationList.ReplaceNotificationCard(card);
                            mNotificationList.UpdateStatus(status);
                        }
                        APICacheTable.Unset("VS_CPU");
                        APICacheTable.Unset("VS_PLAYER");
                        APICacheTable.Unset("QUEST");
                        waiting = false;
                    }, (sender, apiError) =>
                    {
                        MainScene.Instance.Unlock();
                        StopAppearTask();

                        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
                    });
            api.Send(mCardId, toRegister);

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Branches on the card's registration state after the request. An unregistered card
        /// refreshes the view at once. A registered card first shows an alert with the remaining
        /// count, and the view refreshes when that alert closes.
        /// </summary>
        private void ShowCompleteAlertIfRequired()
        {
            if (!mNotificationDetail.Card.IsNotificationRegistered)
            {
                mDetailView_mc.Update(mNotificationDetail.Card, mNotificationDetail.Status);
            }
            else
            {
                AlertsFactory.CreateEventNotificationRegister(CameraHelper.AlertLayer, mNotificationDetail.Status.RestCount, (sender, i) =>
                {
                    mDetailView_mc.Update(mNotificationDetail.Card, mNotificationDetail.Status);
                });
            }
        }

        private void ShowReachLimitAlert()
        {
            // Shows the limit and the current count. The positive choice leaves for the
            // notification list content.
            AlertsFactory.CreateEventNotificationReachLimit(CameraHelper.AlertLayer, mNotificationDetail.Status.LimitCount, mNotificationDetail.Status.SetCount, (sender, i) =>
            {
                if (sender.IsSelectPositive)
                {
                    Navigate(Content.CARD_BOX_EVENT_NOTIFICATION);
                }
            });
        }

        private void OnSelectListEvent(int index)
        {
            // The index comes from the detail view's event list, and the entry is used as a
            // NotificationEventModel.
            var ev = mNotificationDetail.Events[index];
            Navigate(ev as NotificationEventModel);
        }

        private void OnSelectListCard(int index)
        {
            // The index comes from the view's required evolution card list and opens that card's
            // reference detail.
            var card = mNotificationDetail.RequiredEvolutionCards[index];
            PresentReferenceCardDetail(card.Id);
        }

        private void BuyEvent(ShopItemEventModel shopItem)
        {
            mShopItemBuyDelegateReverseCoin.SelectShopItem(shopItem);
        }

        private void BuyCardByBattleCoin(ShopItemCardModel shopItem)
        {
            mShopItemBuyDelegateBattleCoin.SelectShopItem(shopItem);
        }

        /// <summary>
        /// Builds a new delegate for each event-coin purchase. On success it sets the coin count to
        /// the result's after value and marks the item purchased. It does not touch the validator,
        /// the evolution check or UpdateRequired.
        /// </summary>
        private void BuyCardByEventCoinCoin(EventCoinModel eventCoin, ShopItemCardModel shopItem)
        {
            var delegate_ = new ShopItemEventCoinBuyDelegate(this, eventCoin, (item, count, result) =>
                   {
                       eventCoin.UpdateEventCoinCount(result.DistRewards.EventCoin.After);
                       item.Purchased();
                   });
            delegate_.SelectShopItem(shopItem);
        }

        private void OnBuyEventSuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
        {
            shopItem.Purchased();
        }

        /// <summary>
        /// Marks the item purchased and then passes each received card on. The validator gets a
        /// mutable copy, and the evolution check gets the card itself. UpdateRequired is set even
        /// when neither target was set.
        /// </summary>
        private void OnBuyCardSuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
        {
            shopItem.Purchased();

            if (mDeckValidator != null)
            {
                foreach (var card in result.DistRewards.Cards)
                {
                    mDeckValidator.AddNewCard(card.CopyAsMutableCardModel());
                }
            }

            if (mEvolutionCheck != null)
            {
                foreach (var card in result.DistRewards.Cards)
                {
                    mEvolutionCheck.UpdateNewCard(card);
                }
            }
            UpdateRequired = true;
        }

        /// <summary>
        /// The three shop types open a purchase in place. Every other listed type closes any modal
        /// and jumps to the tab named by the event's link. Types that are not listed do nothing.
        /// </summary>
        private void Navigate(NotificationEventModel ev)
        {
            switch (ev.NotificationEventType)
            {
                case NotificationEventTypes.EVENTCOIN: BuyCardByEventCoinCoin(ev.EventCoin, ev.ShopItemCard); break;
                case NotificationEventTypes.BATTLECOIN: BuyCardByBattleCoin(ev.ShopItemCard); break;
                case NotificationEventTypes.STORE: BuyEvent(ev.ShopItemEvent); break;
                case NotificationEventTypes.TERM: // thru
                case NotificationEventTypes.TIME: // thru
                case NotificationEventTypes.WEEK: // thru
                case NotificationEventTypes.QUEST: // thru
                case NotificationEventTypes.TOWER: // thru
                case NotificationEventTypes.COLOSSEUM: // thru
                case NotificationEventTypes.CLASS_MATCH: // thru
                case NotificationEventTypes.CUP_COLOSSEUM: // thru
                case NotificationEventTypes.CUP: // thru
                case NotificationEventTypes.BWMATCH: // thru
                case NotificationEventTypes.MISSION:
                    DestroyModal();
                    MainSceneHelper.JumpToTabContent(ev.Link);
                    break;
            }
        }

        /// <summary>
        /// The modal is closed before the jump, so the jump takes place outside it.
        /// </summary>
        private void Navigate(Content content)
        {
            DestroyModal();
            MainSceneHelper.JumpToTabContent(content);
        }

        /// <summary>
        /// Inside a modal, the whole modal navigation controller is dismissed; otherwise only this
        /// controller is popped.
        /// </summary>
        private void Back()
        {
            if (IsModal)
            {
                (NavigationController as ModalNavigationController).DismissModal();
            }
            else
            {
                NavigationController.PopViewController();
            }
        }
    }
}
