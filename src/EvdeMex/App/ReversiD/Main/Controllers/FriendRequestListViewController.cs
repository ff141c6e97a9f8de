/*
 * Lists incoming friend requests and lets the player accept or decline each one. Appear loads the
 * FRIEND assets, then fetches the list and builds a list view over it. Cells read their data from
 * mFriendList by index. Accepting or declining sends the request number. After the result alert
 * closes, the entry is removed by user ID and the cell count is refreshed.
 */
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class FriendRequestListViewController : AppViewController
	{
		/// <summary>
		/// Backing data for the list view. The count given to the list view must match this list
		/// after each removal, because cells index into it.
		/// </summary>
		FriendListModel mFriendList;
		ListView<FriendRequestCell> mListView_mc;

		public FriendRequestListViewController(DisplayObjectContainer container) : base(container)
		{
			Content = global::Content.FRIEND_REQUEST_LIST;
			Title = "戰友承認";
		}

		public override void Appear(bool animated, global::Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			RunAppearTask(LoadSwfBundles(LinkageSWF.FRIEND), Routine.Func(RetrieveFriendRequestList));
		}

		public override void Disappear(bool animated)
		{
			RemoveFriendListView();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveFriendListView();
			base.Destroy();
		}

		void RetrieveFriendRequestList()
		{
			FriendRequestListAPI api = new FriendRequestListAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, list) =>
			{
				MainScene.Instance.Unlock();
				mFriendList = list;
				AddFriendListView();
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			MainScene.Instance.Lock();
			api.Send();
		}

		/// <summary>
		/// Acceptance is blocked locally once no slot is left. For example, max 20 and current 20
		/// shows the limit alert and sends nothing. Declining has no such check.
		/// </summary>
		void SubmitAgreeFriend(FriendModel friend)
		{
			int max = UserManager.Instance.User.MaxFriend;
			int current = UserManager.Instance.User.CurrentFriend;
			//条件：本人の上限が1人以上残っている
			if(max <= current)
			{
				AlertsFactory.CreateFriendAgreeMax(CameraHelper.AlertLayer, null);
				return;
			}

			FriendAgreeAPI api = new FriendAgreeAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, resultFriend, totalCurrentFriend) =>
			{
				// Input is unlocked right after the alert is created. The friend count and the
				// list change only when the alert is closed.
				AlertsFactory.CreateFriendAgreeResult(resultFriend.Username, CameraHelper.AlertLayer, (alert, index) =>
				{
					// Takes the friend total from the server response rather than adding one
					// locally.
					UserManager.Instance.ChangeCurrentFriend(totalCurrentFriend.After);
					mFriendList.Remove(resultFriend.UserId);
					mListView_mc.UpdateCellCount(mFriendList.Count);
				});
				MainScene.Instance.Unlock();
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			MainScene.Instance.Lock();
			api.Send(friend.FriendRequestNo);
		}

		void SubmitDisagreeFriend(FriendModel friend)
		{
			FriendDisagreeAPI api = new FriendDisagreeAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, resultFriend) =>
			{
				AlertsFactory.CreateFriendDisagreeResult(resultFriend.Username, CameraHelper.AlertLayer, (alert, index) =>
				{
					mFriendList.Remove(resultFriend.UserId);
					mListView_mc.UpdateCellCount(mFriendList.Count);
				});
				MainScene.Instance.Unlock();
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			MainScene.Instance.Lock();
			api.Send(friend.FriendRequestNo);
		}

		// ListView
		void AddFriendListView()
		{
			RemoveFriendListView();
			// The FRIEND clip is the empty-state view. CreateCell and UpdateCell build cells and
			// fill them.
			mListView_mc = new ListView<FriendRequestCell>(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriendRequest"), CreateCell, UpdateCell);
			// Places the list in the area below the tab and navigation bars, with the four insets
			// shown.
			mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f);
			mListView_mc.UpdateCellCount(mFriendList.Count);
			mView_mc.addChild(mListView_mc);
		}
		void RemoveFriendListView()
		{
			if(mListView_mc != null)
			{
				mListView_mc.Destroy();
				mView_mc.removeChild(mListView_mc);
				mListView_mc = null;
			}
		}
		FriendRequestCell CreateCell()
		{
			FriendRequestCell cell = new FriendRequestCell((sender) =>
			{
				// The friend is looked up by the cell's index at tap time, so it follows the list
				// as it is after earlier removals.
				FriendModel friend = mFriendList[sender.Index];
				MutableCardModel leaderCard = friend.LeaderCard.CopyAsMutableCardModel();
				PresentOthersCardDetail(leaderCard, null);
			}, (sender, isAgree) =>
			{
				FriendModel friend = mFriendList[sender.Index];
				if(isAgree)
				{
					SubmitAgreeFriend(friend);
				}
				else
				{
					SubmitDisagreeFriend(friend);
				}
			}, (sender, helperCard) =>
			{
				MutableCardModel card = helperCard.CopyAsMutableCardModel();
				PresentOthersCardDetail(card, null);
			});
			return cell;
		}
		void UpdateCell(FriendRequestCell cell)
		{
			cell.Update(mFriendList[cell.Index], true);
		}
	}
}
