/*
 * Lists cards for event notification settings in the sortable, filterable card box provided by the
 * base card list controller. If the navigation options carry a card id, appearance skips the list
 * and goes straight to that card's detail. Otherwise the list is fetched once, and then the card
 * box and a registered-out-of-limit counter are added. Each pushed detail controller receives the
 * same list model and updates it in place. A later appearance therefore rebuilds the box and
 * counter from the changed model without fetching again.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EventNotificationListViewController : AbstractCardListViewController
    {
        /// <summary>
        /// Fetched on the first full appearance and reused after that.
        /// </summary>
        private NotificationListModel mNotificationList = null;

        public EventNotificationListViewController(DisplayObjectContainer container)
            : base(container)
        {
            Content = Content.CARD_BOX_EVENT_NOTIFICATION;
            Title = "角色活動通知設定";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // This branch pushes before the list is loaded. On a first appearance
            // mNotificationList is still null, so the detail receives no list model.
            if (!string.IsNullOrEmpty(CurrentNavigationOptions.CardId))
            {
                PushDetailViewController(CurrentNavigationOptions.CardId);
                return;
            }
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override CardSortInfo CreateCardSortInfo()
        {
            return CardSortInfoFactory.GetEventNotification();
        }

        protected override CardFilterInfoList CreateCardFilterInfoList()
        {
            return CardFilterFactory.CreateEventNotification(null);
        }

        protected override List<ImmutableCardModel> GetAllCardList()
        {
            return mNotificationList.GetCardList();
        }

        /// <summary>
        /// A long touch opens the reference detail for the card's own id. A plain tap opens the
        /// notification detail for NotificationTargetCardId instead.
        /// </summary>
        protected override void OnSelectCard(CardThumbnail thumbnail)
        {
            var card = GetCardAt(thumbnail.Index);
            var cardId = card.Id;
            var targetCardId = card.NotificationTargetCardId;

            if (thumbnail.IsLongTouch)
            {
                PresentReferenceCardDetail(cardId);
            }
            else
            {
                PushDetailViewController(targetCardId);
            }
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumbnail)
        {
            var id = GetCardAt(index).Id;
            // Looks up the card by id in the list model to mark whether its notification is
            // registered.
            thumbnail.IsNotification = mNotificationList.GetNotificationCardAt(id).IsNotificationRegistered;
        }

        private void StartAppearTask()
        {
            StopAppearTask();
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_BOX),
                RetrieveNotificationList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddCardBoxView();
                    AddHeaderRegisteredCountLabel();
                })
            );
        }

        /// <summary>
        /// Returns at once when the list is already loaded. Otherwise it sends the request and
        /// yields until the model is set. After an error, the scene is unlocked and an alert is
        /// shown, but the model stays null, so the wait keeps looping.
        /// </summary>
        private IEnumerator RetrieveNotificationList()
        {
            if (mNotificationList != null)
            {
                yield break;
            }

            MainScene.Instance.Lock(true);

            var api = new NotificationListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, model) =>
            {
                mNotificationList = model;
            }, (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
            });
            api.Send();

            while (mNotificationList == null)
            {
                yield return null;
            }
        }

        private void PushDetailViewController(string cardId)
        {
            var controller = new EventNotificationDetailViewController(mContainer_mc, cardId);
            controller.SetNotificationList(mNotificationList);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void AddHeaderRegisteredCountLabel()
        {
            var label = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxHeaderRegisteredLabel");
            // Shows the set count over the limit; for example, 3 registered of 5 shows "3/5".
            var text = string.Format("{0}/{1}", mNotificationList.Status.SetCount, mNotificationList.Status.LimitCount);
            mCardBoxView_mc.AddLeftItem(label, text);
        }
    }
}
