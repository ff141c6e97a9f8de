/*
 * Asks the server for pending messages at most once per interval, shows them one alert at a time,
 * then reports where to navigate through a one-shot completion callback. Appear either sends the
 * request or, if too little time has passed, completes at once. Each message type picks its own
 * alert, or none. Dismissing an alert advances to the next message until the list runs out.
 * Choosing an internal link, or answering a friend request, completes early with a destination.
 * The last fetch time is static, so a new instance created within the interval completes
 * immediately.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class MessagesController : AppViewController
	{
        /// <summary>
        /// Minimum gap, in the same units as APIClock times. For example, last fetch at 100000 and
        /// now 150000 gives 50000, which is not greater than 60000, so no request is sent.
        /// </summary>
        private const float MESSAGE_API_INTERVAL = 60000;
        /// <summary>
        /// Static, so it is shared by every instance. Starting at 0 lets the first check pass once
        /// the clock exceeds the interval.
        /// </summary>
        private static double mLastRetrievedServerTime = 0;
		/// <summary>
		/// When true, messages are still fetched and the fetch time is still recorded, but no
		/// alerts are shown.
		/// </summary>
		private bool mSkipMessageDisplay;
		private ImmutableMessageListModel mMessageList;
        private Action<Content, string> mCompleteCallback;
		/// <summary>
		/// mMessageIndex starts at 0, the message shown first by RetrieveMessage; NextMessage
		/// advances it toward mMessageTotal.
		/// </summary>
		private int mMessageTotal, mMessageIndex;

		public MessagesController(DisplayObjectContainer container, bool skipMessageDisplay, Action<Content, string> completeCallback) : base(container)
		{
            mSkipMessageDisplay = skipMessageDisplay;
            mCompleteCallback = completeCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
            if (ValidMessageAPICallTime)
            {
                RetrieveMessage();
            }
            else
            {
                Complete();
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

        public bool Completed { get; private set; }

        private bool ValidMessageAPICallTime
        {
            // The comparison is strict, so a gap exactly equal to the interval still skips the
            // request.
            get { return ViaTime > MESSAGE_API_INTERVAL; }
        }

        private double ViaTime
        {
            get
            {
                var now = APIClock.Instance.Now;
                return now - mLastRetrievedServerTime;
            }
        }

		private void RetrieveMessage()
        {
            var api = new MessageAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, messages) =>
            {
				MainScene.Instance.Unlock();
                // Records the server time of this response rather than the local Now. The interval
                // is therefore measured from when the server last answered.
                mLastRetrievedServerTime = APIClock.Instance.LastServerTime;
                mMessageList = messages;
                mMessageTotal = messages.Count;
                // A skip flag or an empty list goes straight to completion with no destination.
                if (!mSkipMessageDisplay && mMessageTotal > 0)
                {
                    ShowMessageAlert(mMessageList[0]);
                }
                else
                {
                    Complete();
                }
            }, (sender, apiError) =>
            {
				MainScene.Instance.Unlock();
                // A failed request completes without a destination and leaves
                // mLastRetrievedServerTime unchanged, so the next Appear tries again.
                Complete();
			});
			MainScene.Instance.Lock(true);
            api.Send();
        }
        
        private void ShowMessageAlert(ImmutableMessageModel message)
        {
            switch (message.MessageType)
            {
			case AppMessageType.OPERATOR_ALL:
			case AppMessageType.OPERATOR_INDIVIDUAL:
			case AppMessageType.OTHERS:
			case AppMessageType.INFO_HELPER:
                AlertsFactory.CreateMessage(CameraHelper.AlertLayer, message, (sender, index) =>
                {
                    if (sender.IsSelectPositive && message.IsInternalLinkUrl)
                    {
                        // An internal link completes with Content.OTHERS and the link as options.
                        // Remaining messages are not shown.
                        Complete(Content.OTHERS, message.LinkUrl);
                    }
                    else
                    {
                        NextMessage();
                    }
                });
                break;
			case AppMessageType.FRIEND_REQUEST:
                ShowFriendRequestAlertView(message);
                break;
			// Other message types show nothing and move on to the next message.
			default:
                NextMessage();
                break;
            }
        }

        private void NextMessage()
        {
            // Example: with 3 messages, index 2 becomes 3, which is >= 3, so the walk completes
            // instead of indexing past the end.
            mMessageIndex++;
            if (mMessageIndex >= mMessageTotal)
            {
                Complete();
            }
            else
            {
                ShowMessageAlert(mMessageList[mMessageIndex]);
            }
        }

        private void ShowFriendRequestAlertView(ImmutableMessageModel message)
        {
            var alert = new Alerts.Alert(null, message.Text, "確認", "關閉", (sender, index) =>
            {
				if (sender.IsSelectPositive)
                {
                    // A friend-request alert ends the walk whichever button is chosen. Only the
                    // positive button carries a destination, and later messages are skipped.
                    Complete(Content.FRIEND_REQUEST_LIST);
                }
                else
                {
					Complete();
                }
            });
            alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
        }
        
        private void ApplyFriend(IFriend user)
        {
            // When the user may not apply, the limit alert is shown and no request is sent;
            // closing it continues with the next message.
            if (!UserManager.Instance.User.CanApplyFriend)
            {
                AlertsFactory.CreateFriendApplyMax(CameraHelper.AlertLayer, (alert, index) =>
                {
                    NextMessage();
                });
                return;
            }
            var api = new FriendApplyAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, friend) =>
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateFriendApplySuccess(CameraHelper.AlertLayer, (alert, index) =>
                {
                    NextMessage();
                });
            }, (sender, apiError) =>
            {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
				{
                    NextMessage();
				}, "關閉");
            });
			MainScene.Instance.Lock(true);
			api.SendUserId(user.UserId);
        }

        private void Complete(Content toContent = Content.UNKNOWN, string options = null)
        {
            // Completed is set on every call. The callback is cleared after its first run, so the
            // caller is told only once even if Complete is reached again.
            Completed = true;
            if (null != mCompleteCallback)
            {
                mCompleteCallback(toContent, options);
				mCompleteCallback = null;
            }
        }
	}
}
