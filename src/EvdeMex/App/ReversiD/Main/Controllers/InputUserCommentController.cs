/*
 * Lets the user edit their profile comment through a chain of alerts: an input alert prefilled
 * with the stored comment, then a confirmation alert, then an update request whose result is shown
 * before the callback fires. Appear starts the chain. Cancel, success and API error all end in
 * Callback, which hands the caller the comment stored in UserManager rather than the typed text.
 */
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Events;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class InputUserCommentController : AppViewController
	{
		/// <summary>
		/// Receives the stored comment once the flow ends. Destroy clears it, so alerts still on
		/// screen after that report to no one.
		/// </summary>
		private System.Action<string> mCallback;

		public InputUserCommentController(DisplayObjectContainer container, System.Action<string> callback) : base(container)
		{
			mCallback = callback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// RUN ACT

			PresentInputAlert();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();

			mCallback = null;
		}

		// HANDLE PRIVATE API

		private void PresentInputAlert()
		{
			InputCommentAlert alert = null;
			alert = AlertsFactory.CreateInputUserComment(CameraHelper.AlertLayer, delegate (IAlert sender, int index) {
				if (sender.IsSelectPositive)
				{
					string newComment = (sender as InputCommentAlert).Comment;
					PresentConfirmAlert(newComment);
				} else
				{
					Callback();
				}
			});
			// Set after the factory returns, so the input field opens showing the user's current
			// comment.
			alert.Comment = UserManager.Instance.User.UserComment;
		}

		private void PresentConfirmAlert(string newComment)
		{
			AlertsFactory.CreateInputUserCommentConfirm(CameraHelper.AlertLayer, newComment, delegate (IAlert alert, int index)
			{
				if (alert.IsSelectPositive)
				{
					Register(newComment);
				}
				else
				{
					Callback();
				}
			});
		}

		// HANDLE FUNCTION

		private void Register(string newComment)
		{
			// Declared before it is assigned so the delegate can unsubscribe itself. It reacts to
			// the first update event only and then detaches.
			System.EventHandler<UserDataUpdateEventArgs> handler = null;
			handler = delegate (object s, UserDataUpdateEventArgs args)
			{
				UserManager.Instance.UpdateUserDataEvent -= handler;

				MainScene.Instance.Unlock();

				if (args.IsSucceedAPI)
				{
					AlertsFactory.CreateChangeUserCommentSuccess(CameraHelper.AlertLayer, delegate (IAlert alert, int index)
					{
						Callback();
					});
				} else
				{
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, args.APIError, delegate (IAlert alert, int index)
					{
						Callback();
					}, "關閉");
				}
			};

			// The scene stays locked from here until the handler runs, which covers the time the
			// request is in flight.
			MainScene.Instance.Lock(true);

			UserManager.Instance.UpdateUserDataEvent += handler;

			UserManager.Instance.ChangeUserComment(newComment);
		}

		private void Callback()
		{
			if (mCallback != null)
			{
				// Reads the comment from UserManager, so a cancelled edit passes back the value
				// that was already stored.
				mCallback(UserManager.Instance.User.UserComment);
			}
		}
	}
}
