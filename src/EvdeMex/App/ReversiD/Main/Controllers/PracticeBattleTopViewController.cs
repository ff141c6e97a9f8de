/*
 * Shows the practice battle top screen inside a scroll container, with a footer banner strip when
 * the versus-player model has campaign banners. On appear it waits briefly, then unlocks the
 * scene, connects PvP and rebuilds the views. If the navigation options carried a PvP ready type,
 * it then starts that practice battle. Views are torn down on disappear and destroy and rebuilt on
 * each appear. A battle starts only for a practice type and when CheckCanPlayBattle reports no
 * disabling reason.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using pumpkin.display;

using PracticeBattleTopView = EvdeMex.App.ReversiD.Main.Views.PracticeBattleTopView;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class PracticeBattleTopViewController : AppViewController
  {
    // Data
    VsPlayerModel mVsPlayerModel;

    // Views
    PracticeBattleTopView mPracticeBattleView_mc;
    BannerFooterView mBannerFooter_mc;
    ScrollContainerView mScrollContainer_mc;

    public PracticeBattleTopViewController(DisplayObjectContainer container, VsPlayerModel vsPlayerModel) : base(container)
    {
      Content = Content.PRACTICE_BATTLE_TOP;
      Title = "練習戰";
      mVsPlayerModel = vsPlayerModel;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      StartAppearTask();
    }
 
    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      RemoveViews();
    }

    public override void Destroy()
    {
      RemoveViews();
      base.Destroy();
    }

    public override bool ProfileHeaderHidden()
    {
      return false;
    }

    public override NavigationBarStyle PreferredNavigationBarStyle()
    {
      return NavigationBarStyle.GREEN;
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
    {
      return NavigationBarTitleIcon.PRACTICE;
    }

    //--------------------------------------------------------------------------

    void StartAppearTask()
    {
      StopAppearTask();
      MainScene.Instance.Lock(true);

      RunAppearTask(new IEnumerator[] {
        Routine.Wait(0.1f),	// PvP接続中表示の停止用
        Routine.Func(() => {
          MainScene.Instance.Unlock();

          ConnectPvP();

          AddViews();

          // A ready type passed in through navigation starts the battle right away. MoveToPvPReady
          // clears the options, so this fires only once.
          if (CurrentNavigationOptions.PvPReadyType != PvPReadyType.UNKNOWN) {
            MoveToPvPReady(CurrentNavigationOptions.PvPReadyType);
          }
        })
      });
    }

    void AddViews()
    {
      // Views are rebuilt from scratch, and removing them first keeps repeated appears from
      // stacking duplicates.
      RemoveViews();

      AddPracticeView();
      AddFooterBanner();

      // The scroll area is the content rect shortened by the banner's BaseHeight when a banner
      // exists. For example, a height of 900 with an 80 banner leaves 820.
      var scrollViewRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
      if (mBannerFooter_mc != null) {
        scrollViewRect.height -= mBannerFooter_mc.BaseHeight;
      }
      mScrollContainer_mc = new ScrollContainerView(LayoutUtils.CONTENT_TOP_MARGIN, scrollViewRect);
      var contentViewSize = new Vector2(mPracticeBattleView_mc.width, mPracticeBattleView_mc.height);
      mScrollContainer_mc.Build(mPracticeBattleView_mc, contentViewSize);
      // Inserting at index 0 places the scroll container beneath the footer banner that was added
      // earlier with addChild.
      mView_mc.addChildAt(mScrollContainer_mc, 0);
    }

    void RemoveViews()
    {
      // The practice view lives inside the scroll container, so it is destroyed only when the
      // container exists.
      if (mScrollContainer_mc != null) {
        RemovePracticeView();
        mScrollContainer_mc.Destroy();
        mView_mc.removeChild(mScrollContainer_mc);
        mScrollContainer_mc = null;
      }

      RemoveFooterBanner();
    }

    void AddPracticeView()
    {
      var messageList = mVsPlayerModel.GetPvPCampaignMessageList();
      mPracticeBattleView_mc = new PracticeBattleTopView(messageList, (PvPReadyType readyType) => {
        MoveToPvPReady(readyType);
      });
    }

    void RemovePracticeView()
    {
      if (mPracticeBattleView_mc != null) {
        mPracticeBattleView_mc.Destroy();
        mPracticeBattleView_mc = null;
      }
    }

    void AddFooterBanner()
    {
      var bannerList = mVsPlayerModel.GetPvPCampaignBannerList();
      if (bannerList.Count > 0) {
        mBannerFooter_mc = new BannerFooterView(bannerList, (IBanner banner) => {
          PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, banner.WebUrl);
        });
        mView_mc.addChild(mBannerFooter_mc);
        // The banner is added to the view but starts hidden.
        mBannerFooter_mc.visible = false;
      }
    }

    void RemoveFooterBanner()
    {
      if (mBannerFooter_mc != null) {
        mView_mc.removeChild(mBannerFooter_mc);
        mBannerFooter_mc.Destroy();
        mBannerFooter_mc = null;
      }
    }

    void MoveToPvPReady(PvPReadyType type)
    {
      // Options are cleared before validation, so even a rejected type is not reapplied on a later
      // appear.
      CurrentNavigationOptions = null;
      if (PvPReadyHelper.IsPracticeBattle(type) == false)
        return;

      // The battle starts only when the reason is NONE. Any other reason ends here without further
      // action.
      CheckCanPlayBattle(0, (BattleDisableReason reason) => {
        if (reason == BattleDisableReason.NONE) {
          PvPReadyHelper.StartPracticeBattle(type);
        }
      });
    }
  }
}
