/*
 * Shows the class-match ranking list for one season report inside a tabbed ranking screen. On
 * appear it locks the main scene, loads the ranking SWF bundle and fetches the "top" ranking, then
 * unlocks and builds the tab bar and the list. Selecting a tab clears the cached list and fetches
 * again before refreshing the views. The list view reads each row from mRankingList by cell index,
 * so mRankingList must hold data whenever the list is built or a cell is updated.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class ClassMatchRankingViewController : AbstractRankingWithTabViewController
  {
    /// <summary>
    /// Season sent with every ranking request.
    /// </summary>
    private ISeasonReport mSeasonReport;
    /// <summary>
    /// Cached ranking result, where null means not loaded; RetrieveRanking calls the API only while
    /// this is null and waits until the success callback fills it.
    /// </summary>
    private ClassMatchRankingListModel mRankingList;
    /// <summary>
    /// Ranking list view, or null when it is not on screen; RemoveRankingView restores the null
    /// state.
    /// </summary>
    private ListView<RankingClassMatchCell> mRankingList_mc;

    public ClassMatchRankingViewController(
      DisplayObjectContainer container,
      ISeasonReport seasonReport)
      : base(container)
    {
      this.mSeasonReport = seasonReport;
    }

    public Rect RankingRect
    {
      get
      {
        // The content area starts at the bottom edge of the tab clip, which is its y plus its base
        // height, so the list sits directly under the tabs.
        return LayoutUtils.CalculateContentRect(this.mTab_mc.y + this.mTab_mc.BaseHeight, LayoutUtils.TAB_BAR_H);
      }
    }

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
      // Base appear runs first, then loading starts, so the loading routines run on an
      // already-appeared controller.
      this.StartAppearTask();
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      this.RemoveRankingView();
    }

    protected override MovieClip CreateRankingTabBase()
    {
      return LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_RANKING, "ranking_tab");
    }

    protected override void RemoveRankingView()
    {
      // The null guard lets Disappear and AddRankingView call this even when no list exists.
      if (this.mRankingList_mc == null)
        return;
      this.mRankingList_mc.Destroy();
      this.mView_mc.removeChild((DisplayObject) this.mRankingList_mc);
      this.mRankingList_mc = (ListView<RankingClassMatchCell>) null;
    }

    protected override void AddRankingView()
    {
      // Clears any earlier list so a refresh rebuilds it rather than stacking a second list view.
      this.RemoveRankingView();
      // Rows are built by CreateRankingCell and filled by UpdateRankingCell, with a shared
      // empty-ranking clip supplied as the first argument.
      this.mRankingList_mc = new ListView<RankingClassMatchCell>(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"), (Func<RankingClassMatchCell>) (() => this.CreateRankingCell()), new Action<RankingClassMatchCell>(this.UpdateRankingCell), (Action) null, (Func<int, float>) null);
      this.mRankingList_mc.UpdateTableRect(this.RankingRect, 0.0f, 35f, 30f, 0.0f);
      // Reads the count of mRankingList, so this must run only after RetrieveRanking has filled
      // the list.
      this.mRankingList_mc.UpdateCellCount(this.mRankingList.Count);
      this.mRankingList_mc.MaskEnabled = true;
      // Index 0 places the list beneath the other children of the view, such as the tab bar.
      this.mView_mc.addChildAt((DisplayObject) this.mRankingList_mc, 0);
    }

    protected override void OnSelectTab(TabView tabView, int newIndex)
    {
      // Clearing the cache makes RetrieveRanking call the API again instead of skipping the
      // request.
      this.mRankingList = (ClassMatchRankingListModel) null;
      MainScene.Instance.Lock(true);
      // Tab 0 requests "top" and every other tab index requests "friend"; the scene is unlocked
      // and the views refreshed only after the list arrives.
      this.RunAppearTask(this.RetrieveRanking(newIndex == 0 ? "top" : "friend"), Routine.Func((Action) (() =>
      {
        MainScene.Instance.Unlock();
        this.RefreshViews();
      })));
    }

    private void StartAppearTask()
    {
      this.mRankingList = (ClassMatchRankingListModel) null;
      MainScene.Instance.Lock(true);
      this.RunAppearTask(this.LoadSwfBundles(LinkageSWF.CLASSMATCH_RANKING), this.RetrieveRanking("top"), Routine.Func((Action) (() =>
      {
        MainScene.Instance.Unlock();
        this.AddViews();
      })));
    }

    private IEnumerator RetrieveRanking(string type)
    {
      if (this.mRankingList == null)
      {
        ClassMatchRankingAPI api = new ClassMatchRankingAPI(UserManager.Instance.Session);
        api.RegisterCallback((Action<AppAPI, ClassMatchRankingListModel>) ((sender, rankingList) => this.mRankingList = rankingList), (Action<AppAPI, APIError>) ((sender, apiError) => this.OnAPIError(apiError)));
        api.Send(this.mSeasonReport.Season, type);
        // Yields one frame at a time until the success callback assigns the list.
        while (this.mRankingList == null)
          yield return (object) null;
      }
    }

    private void AddViews()
    {
      this.AddTabView(2);
      this.AddRankingView();
    }

    private RankingClassMatchCell CreateRankingCell()
    {
      return new RankingClassMatchCell((Action<ITableCell>) (sender =>
      {
        // Tapping a row copies that row user's leader card into a mutable model and opens its
        // detail view.
        MutableCardModel card = this.mRankingList[sender.Index].User.LeaderCard.CopyAsMutableCardModel();
        this.PresentOthersCardDetail(card);
      }));
    }

    private void UpdateRankingCell(RankingClassMatchCell cell)
    {
      IClassmatchRanking classmatchRanking = this.mRankingList[cell.Index];
      // A row is marked as the player's own when its user id matches the signed-in user's id.
      bool isSelf = classmatchRanking.User.UserId == UserManager.Instance.User.UserId;
      cell.Update(isSelf, (IClassmatchRanking) classmatchRanking);
    }
  }
}
