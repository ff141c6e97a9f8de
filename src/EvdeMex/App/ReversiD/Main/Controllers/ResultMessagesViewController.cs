using System;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Shows the result messages the server sent with an answer (cup, class match, team match,
	/// custom battle, bonus, purchase) one alert at a time, a cup result first as its title display
	/// (CupResultDisplay), and reports once where to go next: the
	/// content of a link button the player chose, or UNKNOWN after the last message.
	/// </summary>
	public class ResultMessagesViewController : AppViewController
	{
		private ResultMessageListModel mMessageList;
		private Action<Content> mCompleteCallback;
		private int mMessageIndex;
		private bool mCompleted;

		public ResultMessagesViewController(DisplayObjectContainer container, ResultMessageListModel messageList, Action<Content> completeCallback) : base(container)
		{
			mMessageList = messageList;
			mCompleteCallback = completeCallback;
		}

		/// <summary>
		/// Shows the messages on the alert layer. The results carried by the list (cup title, class
		/// match stamina) are merged into the user first. The controller destroys itself before
		/// completeCallback runs; with no message the callback runs at once.
		/// </summary>
		public static ResultMessagesViewController Create(ResultMessageListModel messageList, Action<Content> completeCallback)
		{
			ResultMessagesViewController controller = null;
			controller = new ResultMessagesViewController(CameraHelper.AlertLayer, messageList, (Content toContent) =>
			{
				controller.Destroy();
				controller = null;

				if (completeCallback != null)
				{
					completeCallback(toContent);
				}
			});

			controller.Appear(true);
			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			UserManager.Instance.MergeResultMessageList(mMessageList);

			mMessageIndex = 0;
			if (mMessageList != null && mMessageList.CupResult != null)
			{
				// The cup title won is shown first (from the cup's art), then the messages.
				RunAppearTask(LoadSwfBundles(LinkageSWF.CUP), Routine.Func(ShowCupResult));
				return;
			}
			ShowMessages();
		}

		private void ShowCupResult()
		{
			MainScene.Instance.Unlock();
			CupResultModel cupResult = mMessageList.CupResult;
			CupResultDisplay display = null;
			display = new CupResultDisplay(cupResult.CupTitleId, cupResult.Ranking, cupResult.Point, () =>
			{
				display.Destroy();
				mContainer_mc.removeChild(display);
				ShowMessages();
			});
			mContainer_mc.addChild(display);
			display.Show();
		}

		private void ShowMessages()
		{
			if (mMessageList == null || mMessageList.MessageCount == 0)
			{
				Complete(Content.UNKNOWN);
				return;
			}
			// Callers show the messages inside a locked appear task; the alerts must take taps.
			MainScene.Instance.Unlock();
			ShowMessageAlert(mMessageList[mMessageIndex]);
		}

		public override void Destroy()
		{
			mMessageList = null;
			base.Destroy();
		}

		private void ShowMessageAlert(ResultMessageModel message)
		{
			string title = string.IsNullOrEmpty(message.Title) ? null : message.Title;

			if (message.HasButtonInfoList)
			{
				List<ButtonLinkInfo> infoList = message.ButtonInfoList;
				var alert = new LinksAlert(title, message.Text, infoList, (IAlert sender, int index) =>
				{
					// A link button ends the sequence and goes to its content; closing goes on to
					// the next message.
					if (index >= 0 && index < infoList.Count && infoList[index].ToContent != Content.UNKNOWN)
					{
						Complete(infoList[index].ToContent);
					}
					else
					{
						NextMessage();
					}
				});
				alert.ShowAt(CameraHelper.AlertLayer);
			}
			else
			{
				Alert.Create(CameraHelper.AlertLayer, title, message.Text, (IAlert sender, int index) =>
				{
					NextMessage();
				});
			}
		}

		private void NextMessage()
		{
			mMessageIndex++;
			if (mMessageList == null || mMessageIndex >= mMessageList.MessageCount)
			{
				Complete(Content.UNKNOWN);
			}
			else
			{
				ShowMessageAlert(mMessageList[mMessageIndex]);
			}
		}

		private void Complete(Content toContent)
		{
			// Reported once, whatever ends the sequence.
			if (mCompleted)
			{
				return;
			}
			mCompleted = true;

			if (mCompleteCallback != null)
			{
				var callback = mCompleteCallback;
				mCompleteCallback = null;
				callback(toContent);
			}
		}
	}
}
