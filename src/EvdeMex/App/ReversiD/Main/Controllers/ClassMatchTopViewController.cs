/*
 * Runs the class-match top screen. On appear it adds a detail button to the navigation bar, then,
 * through the Lilia nav panel check, locks the scene and runs its steps: load SWF bundles, fetch
 * class-match info, show pending result messages, and progress the Lilia status. It then unlocks
 * the scene and builds the bonus plate and the top view. mClassMatchInfo is fetched once and
 * reused on later appears; the bonus list, the match start, deck editing, season reports and the
 * ranking screen all depend on it. Starting a match and editing decks are refused while the cached
 * info's date differs from the API clock's current date.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using UnityEngine;
namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class ClassMatchTopViewController : AppViewController
  {
    /// <summary>
    /// Null until RetrieveClassMatchInfo fills it; it is kept across appears, so later appears skip
    /// the fetch.
    /// </summary>
    private ImmutableClassMatchInfoModel mClassMatchInfo;
    /// <summary>
    /// Bonuses active at the moment AddViews last ran. The top view, the stamina calculation and
    /// the ready info all use this snapshot.
    /// </summary>
    private ImmutableBonusListModel mActiveBonusList;
    /// <summary>
    /// Result messages taken from the fetched info; PresentResultMessages sets this to null after
    /// the user closes them, so they are shown once.
    /// </summary>
    private ResultMessageListModel mMessageList;
    private Rect mContentRect;
    private ClassMatchTopView mTopView_mc;
    /// <summary>
    /// Season report menu modal, or null when it is not shown.
    /// </summary>
    private SeasonReportMenuViewController mSeasonReportMenuViewController;

    public ClassMatchTopViewController(DisplayObjectContainer container)
      : base(container)
    {
      this.Content = Content.CLASS_MATCH_TOP;
      this.Title = "階級對戰";
      this.mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
    }

    public override bool ProfileHeaderHidden() => false;

    public override NavigationBarStyle PreferredNavigationBarStyle()
    {
      return NavigationBarStyle.BLUE;
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
    {
      return NavigationBarTitleIcon.CLASS_MATCH;
    }

    public override void Appear(
      bool animated,
      Content destinationContent = Content.UNKNOWN,
      INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      if (this.NavigationController != null)
      {
        // The right-hand navigation item opens the class-match web page as a modal.
        NavigationBarRightItemDetail barRightItemDetail = new NavigationBarRightItemDetail((Action) (() => this.PresentDetailWebViewController()));
        this.NavigationController.NavigationBar.SetRightItem((NavigationBarRightItem) barRightItemDetail, 12f);
      }
      // The appear task starts as the callback of the Lilia nav panel check for the CLASSMATCH
      // bit.
      this.ShowLiliaNavPanelIfRequired(LiliaStatusBit.CLASSMATCH, (Action) (() => this.StartAppearTask()));
    }

    public override void Disappear(bool animated)
    {
      // The menu and the navigation item are torn down before the base disappears.
      this.DestroySeasonReportMenuViewController();
      this.NavigationController.NavigationBar.SetRightItem((NavigationBarRightItem) null, 12f);
      this.RemoveViews();
      base.Disappear(animated);
    }

    public override void Destroy()
    {
      this.DestroySeasonReportMenuViewController();
      this.RemoveViews();
      base.Destroy();
    }

    private void StartAppearTask()
    {
      MainScene.Instance.Lock(true);
      // PresentResultMessages reads mMessageList, which RetrieveClassMatchInfo sets, so the info
      // fetch is listed before it; views are added only in the final step.
      this.RunAppearTask(this.LoadSwfBundles(LinkageSWF.CLASSMATCH, LinkageSWF.CLASSMATCH_INFO_PLATE, LinkageSWF.COMMON_CLASSMATCH_PLATE, LinkageSWF.PVP_READY), this.RetrieveClassMatchInfo(), this.PresentResultMessages(), this.CompleteLiliaNav(), Routine.Func((Action) (() =>
      {
        MainScene.Instance.Unlock();
        this.AddViews();
      })));
    }

    private void AddViews()
    {
      this.RemoveViews();
      // Filters the class-match bonuses by the current API time, so bonuses that have expired
      // since the last build drop out when the views are rebuilt.
      this.mActiveBonusList = this.mClassMatchInfo.ClassMatchBonus.CreateNewList(APIClock.Instance.Now);
      this.AddBonusPlateToNavigationBar(this.mActiveBonusList.List);
      this.AddTopView();
    }

    private void AddTopView()
    {
      // Banner height is 0 when no bonus plate was added, so the top view is offset only when a
      // plate exists.
      float bannerH = this.mBonusPlateView_mc == null ? 0.0f : this.mBonusPlateView_mc.BaseHeight;
      // The four actions wire the top view's buttons to starting a match, editing a deck, opening
      // season reports and opening the ranking.
      this.mTopView_mc = new ClassMatchTopView(bannerH, this.mContentRect, this.mClassMatchInfo, this.mActiveBonusList, (Action) (() => this.StartClassMatch()), (Action) (() => this.PresentModalEditDeckView()), (Action) (() => this.RetrieveSeasonReport()), (Action) (() => this.PushRankingViewController()));
      this.mView_mc.addChildAt((DisplayObject) this.mTopView_mc, 0);
    }

    private void RemoveViews()
    {
      this.RemoveTopView();
      this.RemoveBonusPlateFromNavigationBar();
    }

    private void RemoveTopView()
    {
      if (this.mTopView_mc == null)
        return;
      this.mTopView_mc.Destroy();
      this.mView_mc.removeChild((DisplayObject) this.mTopView_mc);
      this.mTopView_mc = (ClassMatchTopView) null;
    }

    private void StartClassMatch()
    {
      // Stale info, from a date other than today by the API clock, blocks the match; closing the
      // alert returns to the top of the navigation stack.
      if (!this.mClassMatchInfo.IsSameDate(APIClock.Instance.Now))
      {
        Alert.Create(CameraHelper.AlertLayer, "階級對戰", "階級對戰的資訊過舊的緣故，無法進行。", (Action<IAlert, int>) ((sender, index) => this.NavigationController.PopToTopViewController()), "關閉", "sfx_sys005");
      }
      else
      {
        // Required stamina is derived from the base class-match stamina and the active bonus list.
        int total = BonusHelper.GetRequiredStamina(this.mClassMatchInfo.ClassMatchStamina, this.mActiveBonusList);
        // A NONE reason goes to the ready screen; any other reason calls ConnectPvP.
        this.CheckCanPlayBattle(total, (Action<BattleDisableReason>) (newReason =>
        {
          if (newReason == BattleDisableReason.NONE)
            this.StartReady();
          else
            this.ConnectPvP();
        }));
      }
    }

    private void StartReady()
    {
      PvPReadyHelper.StartClassMatch(new ClassMatchReadyInfoModel(this.mClassMatchInfo, this.mActiveBonusList));
    }

    private void PresentModalEditDeckView(int targetDeckNo = 0)
    {
      if (!this.mClassMatchInfo.IsSameDate(APIClock.Instance.Now))
      {
        Alert.Create(CameraHelper.AlertLayer, "階級對戰", "階級對戰的資訊過舊的緣故，無法進行編組編成。", (Action<IAlert, int>) null, "關閉", "sfx_sys005");
      }
      else
      {
        // Views are removed before the modal opens, and its completion callback calls AddViews,
        // which also rebuilds the bonus list.
        this.RemoveViews();
        this.PresentEventDeckModalNavigationController(DeckType.CLASS_MATCH, targetDeckNo, PvPReadyType.CM, (BattleAreaModel) null, true, true, (Action<EventDeckModalNavigationController>) (sender => this.AddViews()));
      }
    }

    private void RetrieveSeasonReport()
    {
      // Unlocked either on success or inside ShowAPIErrorAlert.
      MainScene.Instance.Lock(true);
      ClassMatchSeasonReportAPI api = new ClassMatchSeasonReportAPI(UserManager.Instance.Session);
      api.RegisterCallback((Action<AppAPI, ImmutableSeasonReportListModel>) ((sender, seasonReportList) =>
      {
        MainScene.Instance.Unlock();
        this.PresentSeasonReportMenuViewController(seasonReportList);
      }), (Action<AppAPI, APIError>) ((sender, apiError) => this.ShowAPIErrorAlert(apiError, false)));
      api.Send();
    }

    private void PresentSeasonReportMenuViewController(ImmutableSeasonReportListModel seasonReportList)
    {
      this.DestroySeasonReportMenuViewController();
      // The menu gets the current season report from the cached info and the fetched list of past
      // reports.
      this.mSeasonReportMenuViewController = new SeasonReportMenuViewController(CameraHelper.ModalLayer, this.mClassMatchInfo.Status.SeasonReport, seasonReportList);
      this.mSeasonReportMenuViewController.CloseCallback = new Action(this.DestroySeasonReportMenuViewController);
      this.mSeasonReportMenuViewController.SelectMenuCellCallback = (Action<int, ISelectMenuInfo>) ((index, info) =>
      {
        // The detail screen is pushed with the chosen report before the menu is destroyed; the
        // report comes from the list captured by this lambda.
        this.PushSeasonReportDetailViewController(seasonReportList[index]);
        this.DestroySeasonReportMenuViewController();
      });
      this.mSeasonReportMenuViewController.Appear(true);
    }

    private void DestroySeasonReportMenuViewController()
    {
      if (this.mSeasonReportMenuViewController == null)
        return;
      // Hidden without animation and then destroyed, so the modal does not linger while an
      // animation plays.
      this.mSeasonReportMenuViewController.Disappear(false);
      this.mSeasonReportMenuViewController.Destroy();
      this.mSeasonReportMenuViewController = (SeasonReportMenuViewController) null;
    }

    private void PushSeasonReportDetailViewController(ISeasonReport seasonReport)
    {
      SeasonReportDetailViewController viewController = new SeasonReportDetailViewController(this.mContainer_mc, seasonReport);
      this.NavigationController.PushViewController((AppViewController) viewController);
    }

    private IEnumerator RetrieveClassMatchInfo()
    {
      // With cached info, this step finishes at once without a request.
      if (this.mClassMatchInfo == null)
      {
        MainScene.Instance.Lock(true);
        ClassMatchInfoAPI api = new ClassMatchInfoAPI(UserManager.Instance.Session);
        api.RegisterCallback((Action<AppAPI, ImmutableClassMatchInfoModel>) ((sender, classMatchInfo) =>
        {
          this.mClassMatchInfo = classMatchInfo;
          this.mMessageList = this.mClassMatchInfo.ResultMessageList;
          // The stock reward and the season end time are copied into the local notification
          // singletons each time the info is fetched.
          LocalNotification<ClassMatchStockMaxNotification>.Instance.StockReward = this.mClassMatchInfo.StockReward;
          LocalNotification<ClassMatchSeasonNotification>.Instance.SeasonBattleToTime = this.mClassMatchInfo.Status.SeasonReport.SeasonBattleToTime;
        }), (Action<AppAPI, APIError>) ((sender, apiError) => this.ShowAPIErrorAlert(apiError, true)));
        api.Send();
        // Waits frame by frame for the success callback; on failure the error alert pops this
        // controller.
        while (this.mClassMatchInfo == null)
          yield return (object) null;
        // Passes the fetched status to the user manager only after the info has arrived.
        UserManager.Instance.ChangeClassMatchStatus(this.mClassMatchInfo.Status);
      }
    }

    private void PresentDetailWebViewController()
    {
      this.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_ABOUT_CLASSMATCH);
    }

    private IEnumerator PresentResultMessages()
    {
      // Nothing is shown when there is no list or it has no messages.
      if (this.mMessageList != null && !this.mMessageList.IsEmptyMessage)
      {
        bool wating = true;
        ResultMessagesViewController.Create(this.mMessageList, (Action<Content>) (toContent =>
        {
          this.mMessageList = (ResultMessageListModel) null;
          // The scene is locked again when the messages close, because the following steps run
          // while locked.
          MainScene.Instance.Lock(true);
          wating = false;
        }));
        while (wating)
          yield return (object) null;
      }
    }

    private IEnumerator CompleteLiliaNav()
    {
      // Runs only while the CLASSMATCH Lilia step is not yet complete.
      if (!LiliaNavHelper.IsCompletedAt(LiliaStatusBit.CLASSMATCH))
      {
        MainScene.Instance.Lock(true);
        bool waiting = true;
        ImmutableLiliaProgressModel resultProgress = (ImmutableLiliaProgressModel) null;
        LiliaStatusBit targetBit = LiliaStatusBit.CLASSMATCH;
        // Either callback ends the wait; on error resultProgress stays null, so the panel code
        // below is skipped.
        UserManager.Instance.ProgressLiliaStatus(targetBit, "2", (Action<ImmutableLiliaProgressModel>) (result =>
        {
          waiting = false;
          resultProgress = result;
        }), (Action<APIError>) (apiError => waiting = false));
        while (waiting)
          yield return (object) null;
        if (resultProgress != null)
        {
          if (resultProgress.LiliaReward != null)
          {
            if (resultProgress.LiliaReward.TargetBit == targetBit)
            {
              // The panel is shown only when the reward targets this same bit and the bit now
              // reads as completed.
              if (LiliaNavHelper.IsCompletedAt(targetBit))
              {
                // The scene is unlocked while the completion panel is shown.
                MainScene.Instance.Unlock();
                waiting = true;
                LiliaNavMainPanelViewController controller = LiliaNavMainPanelViewController.Create(CameraHelper.ModalLayer, (Action<Content>) (toContent =>
                {
                  // UNKNOWN means the panel was closed, which resumes the task; any other content
                  // jumps to that tab instead.
                  if (toContent == Content.UNKNOWN)
                    waiting = false;
                  else
                    MainSceneHelper.JumpToTabContent(toContent);
                }), 0.1f);
                controller.ShowWhenCompletedStatus(resultProgress.LiliaReward);
                while (waiting)
                  yield return (object) null;
              }
            }
          }
        }
      }
    }

    private void PushRankingViewController()
    {
      ClassMatchRankingViewController viewController = new ClassMatchRankingViewController(this.mContainer_mc, this.mClassMatchInfo.Status.SeasonReport);
      this.NavigationController.PushViewController((AppViewController) viewController);
    }

    private void ShowAPIErrorAlert(APIError apiError, bool popViewController)
    {
      // Always unlocks; the controller is popped only when popViewController is true, which the
      // info fetch passes.
      MainScene.Instance.Unlock();
      AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (Action<IAlert, int>) ((alert, index) =>
      {
        if (!popViewController)
          return;
        this.NavigationController.PopViewController();
      }), "關閉");
    }
  }
}
