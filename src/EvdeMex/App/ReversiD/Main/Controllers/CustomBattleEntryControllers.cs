/*
 * Holds the view controllers for the custom-battle entry flow. Two radio-button menus pick an
 * entry duration or a remaining-minutes range. A list screen fetches recommended, ID-matched or
 * detailed search results. Member and promoter screens cover the entry term, with polling, footers
 * and cancel or start actions, and two more screens list participants and rankings. Most screens
 * lock MainScene, then run an ordered coroutine sequence through RunAppearTask: load SWF bundles,
 * fetch data, unlock and build views. API failures are routed to OnAPIError.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.UIControls;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers {
  /// <summary>
  /// Radio-button menu of entry durations in minutes; the chosen value is exposed through
  /// ActiveDuration.
  /// </summary>
  public class CustomBattleEntryDurationMenuViewController : RadioButtonMenuViewController {
    private int[] mList;

    public CustomBattleEntryDurationMenuViewController(DisplayObjectContainer container_mc, int[] durationList, int activeDuration) : base(container_mc) {
      Title = "エントリー期間";
      mList = durationList;

      // ActiveDuration must be assigned before CreateList runs, because CreateList marks the cell
      // whose value equals it; if no element matches, no cell starts active, and duplicate values
      // would all be marked.
      ActiveDuration = activeDuration;

      SelectMenuInfoList = CreateList();

      FooterType = SelectMenuFooterType.COMPLETE;
    }

    public int ActiveDuration { get; private set; }

    /// <summary>
    /// cell.Index indexes mList directly because CreateList adds exactly one info per element in
    /// the same order; the value is stored before the base handler runs so it is already current
    /// there.
    /// </summary>
    protected override void OnSelectMenuCell(SelectMenuCell cell) {
      ActiveDuration = mList[cell.Index];

      base.OnSelectMenuCell(cell);
    }

    protected override DisplayObject CreateTitleIconAt(int index) {
      return SelectMenuIconFactory.Time();
    }

    /// <summary>
    /// Builds one radio info per duration, e.g. durations [10, 30] with ActiveDuration 30 give
    /// "10分" (inactive) and "30分" (active).
    /// </summary>
    private List<ISelectMenuInfo> CreateList() {
      var list = new List<ISelectMenuInfo>();
      for (var i = 0; i < mList.Length; i++) {
        var title = $"{mList[i]}分";
        var isActive = mList[i] == ActiveDuration;

        list.Add(new RadioButtonInfo(title, isActive));
      }

      return list;
    }
  }

  /// <summary>
  /// Shows custom battles found by one of three searches chosen by searchType; input is read for ID
  /// and SEARCH and may be null only for RECOMMEND.
  /// </summary>
  public class CustomBattleEntryListViewController : AbstractCustomBattleListViewController {
    private BattleSearchType mSearchType;

    private CustomBattleSearchListModel mSearchList;

    private CustomBattleAreaInputModel mInput;

    public CustomBattleEntryListViewController(DisplayObjectContainer container, BattleSearchType searchType, CustomBattleAreaInputModel input = null) : base(container) {
      Content = Content.CUSTOM_BATTLE_ENTRY_LIST;

      mSearchType = searchType;
      // RECOMMEND gets its own title; the ID and SEARCH types share the results title.
      Title = mSearchType == BattleSearchType.RECOMMEND ? "推薦" : "搜尋結果";
      mInput = input;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);

      // The fetch runs on every appear, but each Retrieve coroutine returns at once when
      // mSearchList is already set, so coming back from a detail screen reuses the earlier
      // results.
      StartAppearTask();
    }

    /// <summary>
    /// mSearchList is null until a fetch succeeds; AddListView is called only after the fetch step
    /// finishes, so the list exists when these overrides are used from that path.
    /// </summary>
    protected override int GetBattleTotalCount() {
      return mSearchList.Count;
    }

    protected override CustomBattleAreaModel GetBattleAreaAt(int index) {
      return mSearchList[index].BattleArea;
    }

    protected override void OnSelectCell(int index) {
      var search = mSearchList[index];

      // 詳細を表示する
      PushViewController(search.BattleArea);
    }

    protected override MovieClip GetEmptyLabel() {
      // 条件に一致する対戦募集がありませんでした。
      return LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "EmptySearchList");
    }

    /// <summary>
    /// Stopping the previous task first keeps a repeated Appear from running two sequences; the
    /// lock holds until the bundle is loaded and the list fetched, then the final step unlocks and
    /// adds the list view.
    /// </summary>
    private void StartAppearTask() {
      StopAppearTask();

      MainScene.Instance.Lock(true);

      RunAppearTask(new IEnumerator[] {
        LoadSwfBundles(new string[][] {
          LinkageSWF.CUSTOM_BATTLE_DETAIL,
        }),
        RetriveList(),
        Routine.Func(() => {
          MainScene.Instance.Unlock();
          AddListView();
        })
      });
    }

    /// <summary>
    /// Returns the fetch coroutine for mSearchType; the ID and SEARCH cases dereference mInput, and
    /// any other type yields null.
    /// </summary>
    private IEnumerator RetriveList() {
      switch (mSearchType) {
        case BattleSearchType.RECOMMEND:
          return RetrieveRecommend();
        case BattleSearchType.ID:
          return RetrieveSearchId(mInput.BattleId);
        case BattleSearchType.SEARCH:
          // The tag enum is sent as its lowercased name, and only the first element of
          // EntryRemainMinutes is passed as the remaining-minutes value.
          return RetrieveSearchDetail(mInput.BetType, mInput.Name, mInput.MinCapacity, mInput.MaxCapacity, mInput.MinDeckCost, mInput.MaxDeckCost, mInput.DeckMasterList, mInput.Tag.ToString().ToLowerInvariant(), mInput.EntryRemainMinutes[0], mInput.IsBonus);
        default:
          return null;
      }
    }

    /// <summary>
    /// wait is cleared only by the success callback, so the coroutine yields each frame until the
    /// list arrives; the error callback hands control to OnAPIError instead.
    /// </summary>
    private IEnumerator RetrieveRecommend() {
      // すでに取得済みならスキップ
      if (mSearchList != null) yield break;

      var wait = true;

      var api = new CustomBattleRecommendAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleSearchListModel list) => {
          wait = false;

          mSearchList = list;
        },
        (AppAPI sender, APIError apiError) => {
          // The true argument is passed on every search and member-list failure in this file; the
          // ranking error uses the defaults.
          OnAPIError(apiError, true);
        }
      );
      api.Send();

      // 条件を受信するまで、読み込み状態にする
      while (wait) yield return null;
    }

    /// <summary>
    /// Same wait-flag pattern as RetrieveRecommend, sending the single battle ID.
    /// </summary>
    private IEnumerator RetrieveSearchId(string battleId) {
      // すでに取得済みならスキップ
      if (mSearchList != null) yield break;

      var wait = true;

      var api = new CustomBattleSearchIdAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleSearchListModel list) => {
          wait = false;

          mSearchList = list;
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, true);
        }
      );
      api.Send(battleId);

      // 条件を受信するまで、読み込み状態にする
      while (wait) yield return null;
    }

    /// <summary>
    /// Same wait-flag pattern, forwarding every detailed search condition unchanged to the API.
    /// </summary>
    private IEnumerator RetrieveSearchDetail(CustomBattleBetType betBattleCoin, string name, int capacityUserNumMin, int capacityUserNumMax, int deckCostMin, int deckCostMax, List<DeckMaster> deckMasterList, string tag, int entryRemainMin, bool isBonus) {
      // すでに取得済みならスキップ
      if (mSearchList != null) yield break;

      var wait = true;

      var api = new CustomBattleSearchDetailAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleSearchListModel list) => {
          wait = false;

          mSearchList = list;
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, true);
        }
      );
      api.Send(betBattleCoin, name, capacityUserNumMin, capacityUserNumMax, deckCostMin, deckCostMax, deckMasterList, tag, entryRemainMin, isBonus);

      // 条件を受信するまで、読み込み状態にする
      while (wait) yield return null;
    }

    private void PushViewController(CustomBattleAreaModel battleArea) {
      // The search type is forwarded so the detail screen knows which search produced the battle.
      var viewController = new CustomBattleEntryDetailViewController(mContainer_mc, battleArea, mSearchType);
      NavigationController.PushViewController(viewController);
    }
  }

  /// <summary>
  /// Radio-button menu whose entries are int pairs of minutes; the selection is exposed through
  /// ActiveMinutes.
  /// </summary>
  public class CustomBattleEntryRemainMenuViewController : RadioButtonMenuViewController {
    private int[][] mList;

    public CustomBattleEntryRemainMenuViewController(DisplayObjectContainer container_mc, int[][] minutesList, int[] activeMinutes) : base(container_mc) {
      Title = "剩餘參加時間";
      mList = minutesList;

      ActiveMinutes = activeMinutes;

      SelectMenuInfoList = CreateList();

      FooterType = SelectMenuFooterType.COMPLETE;
    }

    public int[] ActiveMinutes { get; private set; }

    protected override void OnSelectMenuCell(SelectMenuCell cell) {
      // Stores the array instance itself from mList, so a later menu built with it can still match
      // by reference.
      ActiveMinutes = mList[cell.Index];

      base.OnSelectMenuCell(cell);
    }

    protected override DisplayObject CreateTitleIconAt(int index) {
      return SelectMenuIconFactory.Time();
    }

    private List<ISelectMenuInfo> CreateList() {
      var list = new List<ISelectMenuInfo>();
      for (var i = 0; i < mList.Length; i++) {
        // The title puts element 1 first, e.g. a pair {30, 10} is shown as "10〜30分".
        var title = $"{mList[i][1]}〜{mList[i][0]}分";
        // == on int[] compares references, so an entry shows as active only when activeMinutes is
        // the same array instance taken from minutesList; an equal-content copy matches nothing.
        var isActive = mList[i] == ActiveMinutes;

        list.Add(new RadioButtonInfo(title, isActive));
      }

      return list;
    }
  }

  /// <summary>
  /// Entry-term screen for a participant: shows the battle, lets them share it, open the member
  /// list or withdraw, and has a footer whose start button stays darkened.
  /// </summary>
  public class CustomBattleEntryTermMemberViewController : AbstractCustomBattleEntryTermViewController {
    // フッター
    private BattleStartFooterView mFooter_mc;

    public CustomBattleEntryTermMemberViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea) : base(container, battleArea) {
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    /// <summary>
    /// Reads mFooter_mc, which is null until AddFooterView runs; AddViews adds the footer before
    /// the scroll view.
    /// </summary>
    protected override float GetContentBottomMargin() {
      // フッターの高さ + バーの高さ
      return LayoutUtils.TAB_BAR_H + mFooter_mc.BaseHeight;
    }

    protected override DisplayObjectContainer CreateScrollContentView() {
      var contentView = new CustomBattleEntryTermMemberView(mBattleArea,
          (sender) => {
            PresentShareModalViewController(mBattleArea);
          },
          (sender) => {
            // 参加者メンバー一覧
            PushMemberListViewController(mBattleArea);
          },
          (sender) => {
            // 途中離脱
            ConfirmCancelJoin();
          }
      );

      return contentView;
    }

    /// <summary>
    /// The footer is removed before the base views are torn down, and only when one was added.
    /// </summary>
    protected override void RemoveViews() {
      RemoveFooterView();
      base.RemoveViews();
    }

    /// <summary>
    /// Polling starts only in the last step, after the bundles are loaded and all views exist.
    /// </summary>
    private void StartAppearTask() {
      MainScene.Instance.Lock(true);

      StopAppearTask();

      RunAppearTask(new IEnumerator[] {
        LoadSwfBundles(new string [][] {
          LinkageSWF.COMMON_SELECT_MENU,
          LinkageSWF.CUSTOM_BATTLE_DETAIL,
        }),
        Routine.Func(() => {
          MainScene.Instance.Unlock();

          AddViews();
          StartPolling();
        })
      });
    }

    private void AddViews() {
      AddHeaderView(mBattleArea);
      AddFooterView();
      AddScrollView();
    }

    /// <summary>
    /// Builds the footer from the current stamina; the first action opens the deck list and the
    /// second only explains that the tournament has not started.
    /// </summary>
    private void AddFooterView() {
      var currentStamina = BattleAreaHelper.GetBattleStaminaNow(mBattleArea);

      // スタミナ0 + 作成中 = ボタン暗転
      mFooter_mc = new BattleStartFooterView(
        DeckType.NORMAL,
        () => {
          // Polling is paused while the deck list is shown and resumed from its completion
          // callback.
          StopPolling();

          PresentDeckListViewController(mBattleArea, () => {
            StartPolling();
          });
        },
        () => {
          Alert.Create(CameraHelper.AlertLayer, "戰鬥開始", $"現在大會還尚未開始。", (Action<IAlert, int>)null, "關閉");
        },
        false);

      mFooter_mc.Update(currentStamina, 0);

      // 作成中は強制的に暗転する
      mFooter_mc.ChangeDarkStartButton(true);

      mView_mc.addChild(mFooter_mc);
    }

    /// <summary>
    /// The null check lets this run when no footer was added, and clearing the field makes a second
    /// call do nothing.
    /// </summary>
    private void RemoveFooterView() {
      if (mFooter_mc != null) {
        mFooter_mc.Destroy();
        mView_mc.removeChild(mFooter_mc);
        mFooter_mc = null;
      }
    }

    /// <summary>
    /// Polling is paused during the confirmation; a negative choice resumes it, while a positive
    /// one goes on to CancelJoin, which leaves this screen.
    /// </summary>
    private void ConfirmCancelJoin() {
      StopPolling();

      // メッセージ
      var message = "決定不參加這個大會嗎?";
      // The refund note is added only when the battle has a positive coin bet.
      if (mBattleArea.BetBattleCoin > 0) {
        message += "\n\n※將會退還道具進入禮物箱。";
      }
      Alert.Create(CameraHelper.AlertLayer, "停止出賽", message, null, null, (IAlert sender, int index) => {
        if (sender.IsSelectPositive) {
          CancelJoin();
        }
        else {
          StartPolling();
        }
      });
    }

    /// <summary>
    /// Success unlocks and shows the result messages, returning to CUSTOM_BATTLE_TOP once they are
    /// dismissed; failure also returns there through OnAPIError's callback.
    /// </summary>
    private void CancelJoin() {
      MainScene.Instance.Lock(true);

      var api = new CustomBattleCancelAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleCancelResultModel result) => {
          MainScene.Instance.Unlock();

          ResultMessagesViewController.Create(result.ResultMessageList, (content) => {
            NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
          });
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, false, () => {
            NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
          });
        }
      );
      api.Send(mBattleArea.Id);
    }
  }

  /// <summary>
  /// Entry-term screen for the promoter: the footer offers starting the tournament early or
  /// cancelling it, and its start button is darkened while too few users have joined.
  /// </summary>
  public class CustomBattleEntryTermPromoterViewController : AbstractCustomBattleEntryTermViewController {
    // フッター
    private CustomBattleStartFooterView mFooter_mc;

    public CustomBattleEntryTermPromoterViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea) : base(container, battleArea) {
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    /// <summary>
    /// The footer's height is read through DisplayObject, so mFooter_mc must already exist when the
    /// margin is asked for.
    /// </summary>
    protected override float GetContentBottomMargin() {
      // フッターの高さ + バーの高さ
      return LayoutUtils.TAB_BAR_H + (mFooter_mc as DisplayObject).height;
    }

    protected override DisplayObjectContainer CreateScrollContentView() {
      var contentView = new CustomBattleEntryTermPromoterView(mBattleArea,
          (sender) => {
            PresentShareModalViewController(mBattleArea);
          },
          (sender) => {
            // 参加者メンバー一覧
            PushMemberListViewController(mBattleArea);
          }
      );

      return contentView;
    }

    protected override void RemoveViews() {
      base.RemoveViews();
    }

    /// <summary>
    /// Each info update re-evaluates whether the start button should be darkened.
    /// </summary>
    protected override void OnInfoUpdate() {
      UpdateFooterView();
    }

    private void StartAppearTask() {
      MainScene.Instance.Lock(true);

      StopAppearTask();

      RunAppearTask(new IEnumerator[] {
        LoadSwfBundles(new string [][] {
          LinkageSWF.COMMON_SELECT_MENU,
          LinkageSWF.CUSTOM_BATTLE_DETAIL,
        }),
        Routine.Func(() => {
          MainScene.Instance.Unlock();

          AddViews();
          StartPolling();
        })
      });
    }

    private void AddViews() {
      AddHeaderView(mBattleArea);
      AddFooterView();
      AddScrollView();
    }

    private void AddFooterView() {
      mFooter_mc = new CustomBattleStartFooterView(
          () => {
            // 今すぐ大会開始
            ConfirmStartCustomBattle();
          },
          () => {
            // 大会を中止
            ConfirmCancelCustomBattle();
          }
      );

      mView_mc.addChild(mFooter_mc);

      // Sets the initial darkened state right after the footer is added.
      UpdateFooterView();
    }

    private void RemoveFooterView() {
      if (mFooter_mc != null) {
        mFooter_mc.Destroy();
        mView_mc.removeChild(mFooter_mc);
        mFooter_mc = null;
      }
    }

    private void UpdateFooterView() {
      // 大会開始 ボタンの暗転処理
      // darken 暗転制御  true 暗転持続 false 暗転解除
      mFooter_mc.ToDarken(mBattleArea.IsShortUserNum);
    }

    /// <summary>
    /// Nothing happens on a negative choice; a positive one sends the cancel request.
    /// </summary>
    private void ConfirmCancelCustomBattle() {
      Alert.Create(CameraHelper.AlertLayer,
        "終止舉辦",
        "真的要停止舉辦嗎?",
        null,
        null,
        (IAlert sender, int index) => {
          if (sender.IsSelectPositive) {
            CancelCustomBattle();
          }
        });
    }

    /// <summary>
    /// Same flow as the member's CancelJoin, using the same cancel API with this battle's ID.
    /// </summary>
    private void CancelCustomBattle() {
      MainScene.Instance.Lock(true);

      var api = new CustomBattleCancelAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleCancelResultModel result) => {
          MainScene.Instance.Unlock();

          ResultMessagesViewController.Create(result.ResultMessageList, (content) => {
            NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
          });
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, false, () => {
            NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
          });
        }
      );
      api.Send(mBattleArea.Id);
    }

    /// <summary>
    /// With too few users, a notice is shown and the method returns without offering confirmation;
    /// otherwise the user confirms before StartCustomBattle runs.
    /// </summary>
    private void ConfirmStartCustomBattle() {
      const string alertTitle = "大會開始";

      // 参加人数が規定数不足時(短縮開始できない場合)
      if (mBattleArea.IsShortUserNum) {
        Alert.Create(CameraHelper.AlertLayer, alertTitle, "尚未達到最低參加人數。", (Action<IAlert, int>)null, "關閉");
        return;
      }

      Alert.Create(CameraHelper.AlertLayer,
        alertTitle,
        "エントリー期間を打ち切って今すぐ、大会を開始しますか?",
        null,
        null,
        (IAlert sender, int index) => {
          if (sender.IsSelectPositive) {
            StartCustomBattle();
          }
        });
    }

    /// <summary>
    /// On success the stack pops to CUSTOM_BATTLE_TOP with CUSTOM_BATTLE_BATTLE_TERM as the second
    /// argument; on failure it returns to the top after the error handling.
    /// </summary>
    private void StartCustomBattle() {
      MainScene.Instance.Lock(true);

      var api = new CustomBattleStartAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender) => {
          MainScene.Instance.Unlock();

          NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP, Content.CUSTOM_BATTLE_BATTLE_TERM);
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, false, () => {
            NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
          });
        }
      );
      api.Send(mBattleArea.Id);
    }
  }

  /// <summary>
  /// Lists the participants of one custom battle, fetched by its ID.
  /// </summary>
  public class CustomBattleMemberListViewController : AbstractUserListViewController {
    private CustomBattleAreaModel mCustomBattle;

    private UserListModel<UserModel> mMemberList;

    public CustomBattleMemberListViewController(DisplayObjectContainer container, CustomBattleAreaModel customBattle) : base(container) {
      // Uses the same Content value as the entry list screen.
      Content = Content.CUSTOM_BATTLE_ENTRY_LIST;

      Title = "參加者一覽";
      mCustomBattle = customBattle;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);

      // Unlike the entry list, the members are fetched again on every appear, with no check for an
      // earlier result.
      RetrieveList();
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() {
      return NavigationBarTitleIcon.CUSTOM_BATTLE;
    }

    public override NavigationBarStyle PreferredNavigationBarStyle() {
      return NavigationBarStyle.THICK_ORANGE;
    }

    protected override int GetListCount() {
      return mMemberList.Count;
    }

    protected override MovieClip GetEmptyLabel() {
      return null;
    }

    protected override IUser GetUserData(int index) {
      return mMemberList[index];
    }

    /// <summary>
    /// The screen stays locked until the list arrives; AddListView runs only after mMemberList is
    /// set, so GetListCount is reached through this path with data present.
    /// </summary>
    private void RetrieveList() {
      MainScene.Instance.Lock(true);

      // バトルIDから参加者情報を取得する
      var api = new CustomBattleMemberAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, UserListModel<UserModel> memberList) => {
          MainScene.Instance.Unlock();

          mMemberList = memberList;
          AddListView();
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError, true);
        }
      );
      api.Send(mCustomBattle.Id);
    }
  }

  /// <summary>
  /// Shows the ranking of one custom battle by its ID, with one cell per entry and a tap opening
  /// that user's leader card.
  /// </summary>
  public class CustomBattleRankingViewController : AbstractRankingViewController {
    private string mBattleId;

    private CustomBattleRankingListModel mRankingList;

    private ListView<Views.RankingCustomBattleCell> mRankingList_mc;

    public CustomBattleRankingViewController(DisplayObjectContainer container, string battleId) : base(container) {
      Content = Content.CUSTOM_BATTLE_RANKING;

      Title = "排名";

      mBattleId = battleId;
    }

    /// <summary>
    /// The content area between the navigation bar and the tab bar.
    /// </summary>
    public Rect RankingRect {
      get {
        return LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.TAB_BAR_H);
      }
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() {
      return NavigationBarTitleIcon.CUSTOM_BATTLE;
    }

    public override NavigationBarStyle PreferredNavigationBarStyle() {
      return NavigationBarStyle.THICK_ORANGE;
    }

    public override bool PreferredNavigationBarShadowHidden() {
      return false;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    /// <summary>
    /// Any existing list is removed first so repeated calls do not stack views; adding at child
    /// index 0 keeps it behind the screen's other children.
    /// </summary>
    protected override void AddRankingView() {
      RemoveRankingView();

      mRankingList_mc = new ListView<Views.RankingCustomBattleCell>(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"),
          CreateRankingCell,
          UpdateRankingCell);

      // Arguments are the area, a 0 footer height, a 35 header height with vertical spacing, and a
      // 30 cell height.
      mRankingList_mc.UpdateTableRect(
          RankingRect,
          0f, // フッター部分
          35f,  // ヘッダーの高さ + 縦余白
          30f); // セルの高さ;

      // Needs mRankingList loaded; StartAppearTask calls this only after RetrieveRanking finishes.
      mRankingList_mc.UpdateCellCount(mRankingList.Count);
      mRankingList_mc.MaskEnabled = true;

      mView_mc.addChildAt(mRankingList_mc, 0);
    }

    protected override void RemoveRankingView() {
      if (mRankingList_mc != null) {
        mRankingList_mc.Destroy();
        mView_mc.removeChild(mRankingList_mc);
        mRankingList_mc = null;
      }
    }

    private void StartAppearTask() {
      MainScene.Instance.Lock(true);
      StopAppearTask();

      RunAppearTask(new IEnumerator[] {
        RetrieveRanking(mBattleId),
        Routine.Func(() => {
          MainScene.Instance.Unlock();

          AddRankingView();
      })});
    }

    /// <summary>
    /// Waits on mRankingList itself rather than a flag, so the loop ends only when the success
    /// callback stores a list; a list fetched earlier skips the request.
    /// </summary>
    private IEnumerator RetrieveRanking(string battleId) {
      // すでに取得済みならスキップ
      if (mRankingList != null) yield break;

      var api = new CustomBattleRankingAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, CustomBattleRankingListModel rankinglist) => {
          mRankingList = rankinglist;
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError);
        }
      );
      api.Send(battleId);

      while (mRankingList == null) yield return null;
    }

    /// <summary>
    /// sender.Index picks the ranking row, and the leader card is copied as a mutable model before
    /// being shown.
    /// </summary>
    private Views.RankingCustomBattleCell CreateRankingCell() {
      var cell = new Views.RankingCustomBattleCell((sender) => {
        // スキン
        var card = mRankingList[sender.Index].User.LeaderCard.CopyAsMutableCardModel();
        
        PresentOthersCardDetail(card);
      });

      return cell;
    }

    /// <summary>
    /// Compares the row's user ID with the signed-in user's ID so the cell can mark the player's
    /// own row.
    /// </summary>
    private void UpdateRankingCell(Views.RankingCustomBattleCell cell) {
      var rankingData = mRankingList[cell.Index];

      // 自分のIDか判定
      var isMyId = rankingData.User.UserId == UserManager.Instance.User.UserId;

      cell.Update(isMyId, rankingData);
    }
  }
}
