/*
 * Shows the player's message history as a list screen. On first appearance it locks the scene and
 * fetches the list. An empty result shows an alert that closes the screen; otherwise the list view
 * is built. Later appearances rebuild the view from the cached list without a new request. Tapping
 * a row fetches that message's details and shows them in an alert, whose internal link can jump to
 * another tab.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class MessageListViewController : AppViewController
	{
        /// <summary>
        /// Cached history result. Null means it has not been fetched yet, which is how Appear
        /// chooses between sending a request and only rebuilding the view; Destroy resets it so a
        /// later appearance would fetch again.
        /// </summary>
        private ImmutableMessageListModel mMessageList;
        private MessageListView mMessageListView_mc;

		public MessageListViewController(DisplayObjectContainer container) : base(container) 
		{
			Content = Content.MESSAGES;
			Title = "訊息歷程";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			if (null == mMessageList)
			{
				RetrieveMessageList();
			}
			else
			{
				AddMessageListView();
			}
		}

		public override void Disappear(bool animated)
        {
			base.Disappear(animated);
            RemoveMessageListView();
        }

        public override void Destroy()
        {
            RemoveMessageListView();
            mMessageList = null;
            base.Destroy();
        }

        private void RetrieveMessageList()
        {
            var session = UserManager.Instance.Session;
            var api = new MessageHistListAPI(session);
            api.RegisterCallback((sender, messages) =>
            {
				// Both callbacks unlock first because Lock(true) is taken before Send, and every
				// outcome must release it.
				MainScene.Instance.Unlock();
                mMessageList = messages;
                // An empty list never builds a view. The user only sees an alert whose button pops
                // this screen.
                if (0 == mMessageList.Count)
                {
                    ShowEmptyAlert();
                }
                else
                {
                    AddMessageListView();
                }
            }, (sender, apiError) =>
            {
				MainScene.Instance.Unlock();
				Alerts.AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                {
					// A failed fetch leaves nothing to show, so closing the error alert also
					// leaves the screen.
					NavigationController.PopViewController();
				}, "關閉");
            });
			MainScene.Instance.Lock(true);
            api.Send();
        }

        private void RetrieveMessageDesc(ImmutableMessageModel message)
        {
			var api = new MessageHistDescAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, messageDesc) =>
			{
				MainScene.Instance.Unlock();
				Alerts.AlertsFactory.CreateMessage(CameraHelper.AlertLayer, messageDesc, (alert, index) =>
				{
                    // The tab jump needs both the positive button and an internal link; any other
                    // choice just closes the detail alert.
                    if (alert.IsSelectPositive && messageDesc.IsInternalLinkUrl)
                    {
                        MainSceneHelper.JumpToTabContent(messageDesc.LinkUrl);
                    }
				});
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				Alerts.AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
				{
				}, "關閉");
			});
			MainScene.Instance.Lock(true);
            api.Send(message.MessageId, message.MessageType);
        }

        private void AddMessageListView()
        {
            // Removing first keeps a single list view on screen even when Appear runs again
            // without a Disappear in between.
            RemoveMessageListView();
            mMessageListView_mc = new MessageListView(mMessageList, (index) =>
            {
                // The row index from the view is applied directly to mMessageList, so the view
                // must have been built from this same list.
                RetrieveMessageDesc(mMessageList[index]);
            });
            mView_mc.addChild(mMessageListView_mc);
        }

        private void RemoveMessageListView()
        {
            if (null != mMessageListView_mc)
            {
                mMessageListView_mc.Destroy();
                mView_mc.removeChild(mMessageListView_mc);
                mMessageListView_mc = null;
            }
        }

		private void ShowEmptyAlert()
		{
			Alerts.AlertsFactory.CreateMessageListEmpty(CameraHelper.AlertLayer, (alert, index) =>
			{
				NavigationController.PopViewController();
			});
		}
	}
}
