/*
 * Shows a user looked up by ID and lets the player send that user a friend request. Appear fetches
 * the user's profile and then builds the confirm view. Applying checks the local request limit
 * before sending. Every outcome is reported through the result callback with one of three codes;
 * the controller never removes itself, which is left to the caller.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class FriendApplyViewController : AppViewController
	{
		/// <summary>
		/// Codes passed to the result callback: success, failure or cancel.
		/// </summary>
		public const int RESULT_SUCCESS = 0;
		public const int RESULT_FAILURE = 1;
		public const int RESULT_CANCEL = 2;

		FriendConfirmView mConfirmView_mc;

		string mFriendId;
		FriendModel mFriend;

		Action<FriendApplyViewController, int> mResultCallback;

		public FriendApplyViewController(DisplayObjectContainer container, string friendId, Action<FriendApplyViewController, int> resultCallback) : base(container)
		{
			Content = global::Content.FRIEND_APPLY;
			Title = "戰友 申請";

			mFriendId = friendId;
			mResultCallback = resultCallback;
		}

		public override void Appear(bool animated, global::Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			RetrieveFriend();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveFriendConfirmView();
			base.Destroy();
		}

		/// <summary>
		/// Input is locked before the send, and both callbacks unlock it. A fetch error reports
		/// RESULT_FAILURE only after the alert is closed.
		/// </summary>
		void RetrieveFriend()
		{
			FriendConfirmAPI api = new FriendConfirmAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, friend) =>
			{
				MainScene.Instance.Unlock();
				mFriend = friend;
				AddFriendConfirmView();
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => { mResultCallback(this, RESULT_FAILURE); }, "關閉");
			});
			MainScene.Instance.Lock();
			api.Send(mFriendId);
		}
		/// <summary>
		/// When CanApplyFriend is false, no request is sent. The alert is shown and failure is
		/// reported once it closes.
		/// </summary>
		void ApplyFriend()
		{
			// 最大申請数のチェック
			if(!UserManager.Instance.User.CanApplyFriend)
			{
				AlertsFactory.CreateFriendApplyMax(CameraHelper.AlertLayer, (alert, index) => { mResultCallback(this, RESULT_FAILURE); });
				return;
			}

			FriendApplyAPI api = new FriendApplyAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, friend) =>
			{
				MainScene.Instance.Unlock();
				mFriend = friend;
				// Success is reported only after the confirmation alert is closed.
				AlertsFactory.CreateFriendApplySuccess(CameraHelper.AlertLayer, (alert, index) =>
				{
					mResultCallback(this, RESULT_SUCCESS);
				});
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => { mResultCallback(this, RESULT_FAILURE); }, "關閉");
			});
			MainScene.Instance.Lock();
			api.SendUserUqId(mFriendId);
		}

		void AddFriendConfirmView()
		{
			RemoveFriendConfirmView();
			// The callbacks handle, in order: the leader card tap, the apply or cancel choice, and
			// a helper card tap. Cards are copied as mutable models before the detail is shown.
			mConfirmView_mc = new FriendConfirmView(mFriend, () =>
			{
				MutableCardModel leaderCard = mFriend.LeaderCard.CopyAsMutableCardModel();
				PresentOthersCardDetail(leaderCard, null);
			}, (isApply) =>
			{
				if(isApply)
				{
					ApplyFriend();
				}
				else
				{
					mResultCallback(this, RESULT_CANCEL);
				}
			}, (helperCard) =>
			{
				MutableCardModel card = helperCard.CopyAsMutableCardModel();
				PresentOthersCardDetail(card, null);
			});
			mView_mc.addChild(mConfirmView_mc);
		}

		void RemoveFriendConfirmView()
		{
			if(mConfirmView_mc != null)
			{
				mConfirmView_mc.Destroy();
				mView_mc.removeChild(mConfirmView_mc);
				mConfirmView_mc = null;
			}
		}
	}
}
