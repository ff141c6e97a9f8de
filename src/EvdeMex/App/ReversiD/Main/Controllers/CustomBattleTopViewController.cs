/*
 * Runs the custom battle top screen. On each appear it loads two SWF bundles, fetches the custom
 * battle info from the server and shows any pending result messages. It then unlocks the scene,
 * connects PvP and routes to the requested destination. Nearly every method reads the fetched info
 * model, so it must be set before routing, view building or prize handling run. During maintenance
 * a maintenance view replaces the scroll content, and routing only rebuilds this screen. The
 * reward box flow asks for confirmation below max level, plays the opening animation, calls the
 * receive-prize API and then refreshes the reward button.
 */
using UnityEngine;
using System;
using System.Collections;

using DG.Tweening;
using pumpkin.events;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class CustomBattleTopViewController : AbstractCustomBattleViewController
  {
    // Data
    private CustomBattleInfoModel mInfo;

    // Views
    private MaintenanceView mMaintenance_mc;

    // static function
    static Action sStaticAction;
    
    public CustomBattleTopViewController(DisplayObjectContainer container) : base(container)
    {
      Content = Content.CUSTOM_BATTLE_TOP;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      SetNavigationBarInfoIcon();
      StartAppearTask(destinationContent);
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
    }

    public override void Destroy()
    {
      if (NavigationController != null) {
        // Removes the info button that SetNavigationBarInfoIcon installed, passing the same 12f
        // used there, before the base teardown runs.
        NavigationController.NavigationBar.SetRightItem(null, 12f);
      }
      base.Destroy();
    }

    protected override DisplayObjectContainer CreateScrollContentView()
    {
      // During maintenance the maintenance view is added directly to mView_mc, and an empty
      // container is returned so the scroll view has no content.
      if (mInfo.Status.IsMaintenance) {
        AddMaintenanceView();
        return new DisplayObjectContainer();
      }

      DisplayObjectContainer contentView = null;
      // The entry and battle terms get the active-term layout, which includes an area cell. Every
      // other term gets the plain top view.
      switch (mInfo.BattleArea.CurrentScheduleTerm) {
      case BattleScheduleTerm.ENTRY:
      case BattleScheduleTerm.BATTLE:
        contentView = CreateActiveTopView();
        break;
      default:
        contentView = CreateTopView();
        break;
      }
      return contentView;
    }

    protected override void RemoveViews()
    {
      base.RemoveViews();

      RemoveMaintenanceView();
    }

    //--------------------------------------------------------------------------

    void SetNavigationBarInfoIcon()
    {
      var right_item_detail = new NavigationBarRightItemDetail(() => {
        PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, StaticData.Instance.CustomBattleDescriptionURL);
      });
      NavigationController.NavigationBar.SetRightItem(right_item_detail, 12f);
    }

    void StartAppearTask(Content destinationContent)
    {
      // Stops any appear task already running before starting a new one, since
      // PushDetailViewController restarts this sequence while the screen is live.
      StopAppearTask();
      MainScene.Instance.Lock(true);

      // The steps are listed in dependency order: RetrieveInfo sets mInfo before
      // ShowMessagesIfRequired reads it, and routing happens last.
      RunAppearTask(new IEnumerator[] {
        LoadSwfBundles(LinkageSWF.CUSTOM_BATTLE_TOP, LinkageSWF.CUSTOM_BATTLE_DETAIL),
        RetrieveInfo(),
        ShowMessagesIfRequired(),
        Routine.Func(() => {
          MainScene.Instance.Unlock();
          ConnectPvP();

          MoveTo(destinationContent);
        })
      });
    }

    IEnumerator RetrieveInfo()
    {
      // Only the success callback clears this flag. On an API error the loop keeps yielding and
      // OnAPIError handles the screen.
      var retrieving = true;

      CustomBattleInfoAPI api = new CustomBattleInfoAPI(UserManager.Instance.Session);
      api.RegisterCallback((AppAPI sender, CustomBattleInfoModel info) => {
        mInfo = info;
        retrieving = false;
      }, (AppAPI sender, APIError apiError) => {
        OnAPIError(apiError);
      });
      api.Send();

      while (retrieving) {
        yield return null;
      }
    }

    IEnumerator ShowMessagesIfRequired()
    {
      // With no messages this step ends at once and the sequence moves on.
      if (mInfo.ResultMessageList == null || mInfo.ResultMessageList.IsEmptyMessage) {
        yield break;
      }

      MainScene.Instance.Unlock();	// retry できるように
      
      var waiting = true;
      ResultMessagesViewController.Create(mInfo.ResultMessageList, (Content content) => {
        mInfo.ClearResultMessageList();
        // Picking the battle term routes immediately and leaves waiting true. This step then never
        // finishes unless the sequence is restarted, as PushDetailViewController may do when the
        // term has changed.
        if (content == Content.CUSTOM_BATTLE_BATTLE_TERM) {
          MoveTo(content);
        } else {
          waiting = false;
        }
      });
      while (waiting) {
        yield return null;
      }
    }

    void AddViews()
    {
      AddScrollView();
    }

    //--------------------------------------------------------------------------

    void AddMaintenanceView()
    {
      // The maintenance view sits outside the scroll view, so RemoveViews has to remove it
      // separately through RemoveMaintenanceView.
      mMaintenance_mc = new MaintenanceView(mInfo.Status.Message, "＜維護中＞", 800f);
      mMaintenance_mc.SetContentRect(GetContentRect(), false);
      mView_mc.addChild(mMaintenance_mc);
    }

    void RemoveMaintenanceView()
    {
      // The guard lets RemoveViews call this when no maintenance view exists. Nulling the field
      // makes a second call do nothing.
      if (mMaintenance_mc != null) {
        mMaintenance_mc.Destroy();
        mView_mc.removeChild(mMaintenance_mc);
        mMaintenance_mc = null;
      }
    }

    //--------------------------------------------------------------------------

    CustomBattleTopView CreateTopView()
    {
      // The variable is declared before construction so the prize callback can capture it and read
      // RewardView when tapped.
      var contentView = default(CustomBattleTopView);
      contentView = new CustomBattleTopView(mInfo.Status, mInfo.Prize, (Content content) => {
        MoveTo(content);
      }, () => {
        ConfirmOpenPrizeBox(contentView.RewardView);
      });
      return contentView;
    }

    CustomBattleTopActiveTermView CreateActiveTopView()
    {
      var contentView = default(CustomBattleTopActiveTermView);
      // The first argument is true when the current user is the area's promoter. The cell is then
      // filled using the API clock's current time.
      contentView = new CustomBattleTopActiveTermView((mInfo.BattleArea.Promoter.UserId == UserManager.Instance.User.UserId), mInfo.Status, mInfo.Prize, (Content content) => {
        MoveTo(content);
      }, () => {
        ConfirmOpenPrizeBox(contentView.RewardView);
      });
      contentView.Cell.Update(APIClock.Instance.Now, mInfo.BattleArea, true);
      return contentView;
    }

    //--------------------------------------------------------------------------

    void MoveTo(Content toContent)
    {
      // During maintenance every destination becomes UNKNOWN, so routing falls through to the
      // default branch and only adds the scroll view.
      if (mInfo.Status.IsMaintenance) {
        toContent = Content.UNKNOWN;
      }
      switch (toContent) {
      case Content.CUSTOM_BATTLE_CREATE:
        PushsCreateViewController();
        break;
      case Content.CUSTOM_BATTLE_SEARCH:
        PushsSearchViewController();
        break;
      case Content.CUSTOM_BATTLE_ENTRY_LIST:
        PushRecommendEntryListViewController();
        break;
      case Content.CUSTOM_BATTLE_REPORT_LIST:
        PushReportListViewController();
        break;
      case Content.CUSTOM_BATTLE_ENTRY_TERM:
      case Content.CUSTOM_BATTLE_BATTLE_TERM:
        PushDetailViewController();
        break;
      default:
        AddViews();
        break;
      }
    }

    void PushRecommendEntryListViewController()
    {
      // Joining requires CanJoin and creating requires CanCreate. When the flag is false, the
      // status message is shown in an alert instead.
      if (mInfo.Status.CanJoin) {
        var controller = new CustomBattleEntryListViewController(mContainer_mc, BattleSearchType.RECOMMEND);
        NavigationController.PushViewController(controller);
      } else {
        CreateAlert(mInfo.Status.Message);
      }
    }

    void PushsSearchViewController()
    {
      if (mInfo.Status.CanJoin) {
        var controller = new CustomBattleSearchViewController(mContainer_mc);
        NavigationController.PushViewController(controller);
      } else {
        CreateAlert(mInfo.Status.Message);
      }
    }

    void PushsCreateViewController()
    {
      if (mInfo.Status.CanCreate) {
        var controller = new CustomBattleCreateViewController(mContainer_mc, mInfo);
        NavigationController.PushViewController(controller);
      } else {
        CreateAlert(mInfo.Status.Message);
      }
    }

    void CreateAlert(string message)
    {
      Alerts.Alert.Create(CameraHelper.AlertLayer, null, message, null, "關閉", "sfx_sys005");
    }

    void PushDetailViewController()
    {
      // The term is captured before Update so a change of term can be detected afterwards.
      var beforeTerm = mInfo.BattleArea.CurrentScheduleTerm;

      // お知らせ ー 通知 ー Topに戻る　となった場合に
      // 日程が戻っている可能性があるのでupdateを行う
      mInfo.Update();
      var currentTerm = mInfo.BattleArea.CurrentScheduleTerm;

      // Example: the screen was built in ENTRY and Update now reports BATTLE. The stale views are
      // removed and the whole appear sequence reruns with the battle-term destination, so info is
      // refetched before the detail screen is pushed.
      if (beforeTerm == BattleScheduleTerm.ENTRY && currentTerm == BattleScheduleTerm.BATTLE) {
        RemoveViews();
        StartAppearTask(Content.CUSTOM_BATTLE_BATTLE_TERM);
        return;
      }

      AppViewController controller = null;

      switch (currentTerm) {
      case BattleScheduleTerm.ENTRY:
        var isPromoter = (UserManager.Instance.User.UserId == mInfo.BattleArea.Promoter.UserId);
        if (isPromoter) {
          controller = new CustomBattleEntryTermPromoterViewController(mContainer_mc, mInfo.BattleArea);
        } else {
          controller = new CustomBattleEntryTermMemberViewController(mContainer_mc, mInfo.BattleArea);
        }
        break;
      case BattleScheduleTerm.BATTLE:
        controller = new CustomBattleBattleTermViewController(mContainer_mc, mInfo.BattleArea);
        break;
      default:
        // Any term other than entry or battle shows an alert that pops this controller when
        // closed, and nothing is pushed.
        InvalidCurrentTerm();
        return;
      }

      NavigationController.PushViewController(controller);
    }

    void InvalidCurrentTerm()
    {
      Alerts.Alert.Create(CameraHelper.AlertLayer, null, "現在不在期間內。", (sender, index) => {
        NavigationController.PopViewController();
      }, "關閉" , "sfx_sys005");
    }

    void ConfirmOpenPrizeBox(CustomBattleRewardView rewardView)
    {
      // With an empty prize only an alert is shown and no box is opened.
      if (mInfo.Prize.IsEmpty) {
        Alerts.Alert.Create(CameraHelper.AlertLayer, "參加獎勵", "沒有參加獎勵。", null, "關閉", "sfx_sys005");
        return;
      }

      // At or above max level the confirmation is replaced by an empty routine. Below it, the user
      // is asked whether to open the box now.
      var isMaxLevel = (mInfo.Prize.Level >= mInfo.Prize.MaxLevel);
      RunAppearTask(new IEnumerator[] {
        isMaxLevel ? Routine.Empty() : ConfirmPrizeBox(),
        //開けた後の後ろのViewをアクティブにすると報酬画面消すタイミングで押してしまう危険性があるので
              Routine.Func(() => {
          MainScene.Instance.Lock(false);
        }),
        rewardView.StartOpenPrizeBoxAnimation(),
        ReceivePrize(rewardView)
      });
    }

    IEnumerator ConfirmPrizeBox()
    {
      var waiting = true;
      Alerts.Alert.Create(CameraHelper.AlertLayer, "參加獎勵", "寶箱還有機會繼續成長，現在就要打開了嗎？", 
        "是", "否", 
      (sender, index) => {
        // Choosing no calls StopAppearTask, which ends the sequence before the animation and the
        // receive call run.
        if (sender.IsSelectPositive) {
          waiting = false;
        } else {
          StopAppearTask();
        }
      }, "sfx_sys005");

      while (waiting) {
        yield return null;
      }
    }

    IEnumerator ReceivePrize(CustomBattleRewardView rewardView)
    {
      // The scene is locked during the request and unlocked on success. On error prizeResult stays
      // null, so the loop below keeps waiting.
      MainScene.Instance.Lock(true);
      CustomBattleReceivePrizeModel prizeResult = null;
      
      CustomBattleReceivePrizeAPI api = new CustomBattleReceivePrizeAPI(UserManager.Instance.Session);
      api.RegisterCallback((AppAPI sender, CustomBattleReceivePrizeModel result) => {
        MainScene.Instance.Unlock();
        prizeResult = result;
      }, (AppAPI sender, APIError apiError) => {
        OnAPIError(apiError, false);
      });
      api.Send();

      while (prizeResult == null) {
        yield return null;
      }

      var waiting = true;
      // The sequence waits for the result dialog to close whatever destination is chosen, then
      // updates the model before the reward button.
      ResultMessagesViewController.Create(prizeResult.ResultMessageList, (Content toContent) => {
        waiting = false;
      });
      while (waiting) {
        yield return null;
      }

      mInfo.UpdatePrize(prizeResult.Prize);
      rewardView.UpdateRewardButton(prizeResult.Prize);
    }
  }
}
