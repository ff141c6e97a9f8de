/*
 * Shows the player's friend list and lets them view a friend's cards or remove the friend. Appear
 * loads the friend SWF bundle and then fetches the list. The response is stored in mFriendList,
 * its count is passed to UserManager, and a list view is built whose cells read entries from
 * mFriendList by index. Removing a friend asks for confirmation and calls the delete API. The
 * list, the count and the cell count are updated once the result alert is dismissed.
 */
using System;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class FriendListViewController : AppViewController
  {
    private FriendListModel mFriendList;

    private ListView<UserCell> mListView_mc;

    public FriendListViewController(DisplayObjectContainer container)
      : base(container)
    {
      Content = Content.FRIEND_LIST;
      Title = "戰友 一覽";
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      // The appear steps run in order, so the fetch starts only after the friend SWF is loaded.
      // AddFriendListView needs that SWF for its empty-list clip.
      RunAppearTask(LoadSwfBundles(LinkageSWF.FRIEND), Routine.Func(RetrieveFriendList));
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

    private void RetrieveFriendList()
    {
      var api = new FriendListAPI(UserManager.Instance.Session);
      api.RegisterCallback((sender, list) => {
        MainScene.Instance.Unlock();
        mFriendList = list;
        UserManager.Instance.ChangeCurrentFriend(mFriendList.Count);
        AddFriendListView();
      }, (sender, apiError) => {
        MainScene.Instance.Unlock();
        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
      });
      // The scene stays locked until one of the two callbacks runs.
      MainScene.Instance.Lock(true);
      api.Send();
    }

    private void DeleteFriend(FriendModel friend)
    {
      var api = new FriendDeleteAPI(UserManager.Instance.Session);
      // The result alert appears and the scene is unlocked right away, but the count, mFriendList
      // and the cell count change only when the alert is closed. The count used is
      // totalCurrentFriend.After from the delete response.
      api.RegisterCallback((sender, userId, totalCurrentFriend) => {
        AlertsFactory.CreateFriendDeleteResult(friend.Username, CameraHelper.AlertLayer, (alert, index) => {
          UserManager.Instance.ChangeCurrentFriend(totalCurrentFriend.After);
          mFriendList.Remove(userId);
          mListView_mc.UpdateCellCount(mFriendList.Count);
        });
        MainScene.Instance.Unlock();
      }, (sender, apiError) => {
        MainScene.Instance.Unlock();
        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
      });
      MainScene.Instance.Lock(true);
      api.Send(friend.UserId);
    }

    private void AddFriendListView()
    {
      // Any previous view is removed first, so a repeated fetch leaves a single list.
      RemoveFriendListView();
      mListView_mc = new ListView<UserCell>(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriend"),
          CreateCell, UpdateCell);
      mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f);
      mListView_mc.UpdateCellCount(mFriendList.Count);
      mView_mc.addChild(mListView_mc);
    }

    private void RemoveFriendListView()
    {
      if (mListView_mc != null) {
        mListView_mc.Destroy();
        mView_mc.removeChild(mListView_mc);
        mListView_mc = null;
      }
    }

    private UserCell CreateCell()
    {
      // These handlers look up the friend by sender.Index at click time, not when the cell is
      // created.
      var cell = new UserCell((sender) => {
        var friend = mFriendList[sender.Index];
        var mutableHelperCard = friend.LeaderCard.CopyAsMutableCardModel();
        PresentOthersCardDetail(mutableHelperCard);
      }, (sender) => {
        var friend = mFriendList[sender.Index];
        AlertsFactory.CreateFriendDelete(CameraHelper.AlertLayer, (alert, index) => {
          if (alert.IsSelectPositive) {
            DeleteFriend(friend);
          }
        });
      }, (sender, helperCard) => {
        // The third handler shows the helper card the cell passes in, copied as a mutable card for
        // the detail view.
        var mutableCard = helperCard.CopyAsMutableCardModel();
        PresentOthersCardDetail(mutableCard);
      });
      return cell;
    }

    private void UpdateCell(UserCell cell)
    {
      // Fills the cell from the mFriendList entry at the cell's index.
      cell.Update(mFriendList[cell.Index], true);
    }
  }
}
