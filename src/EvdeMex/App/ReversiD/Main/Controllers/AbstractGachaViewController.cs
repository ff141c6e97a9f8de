/*
 * Drives a gacha draw screen from the draw request to the display of its results. On its first
 * appearance it hides the tab bar, turns PvP connection off and has the subclass send the request
 * through RetrieveGacha, which reports back through OnGachaSuccess or OnGachaFailure. On success
 * the result is stored and character assets are preloaded for every drawn card. The machine
 * animation then plays, and when it finishes the screen shows either a single-card reveal or a
 * multi-card result list. Result messages and a bingo board follow in turn, each shown by a
 * coroutine that waits on the panel's close callback. mResult is the shared state: once it is set,
 * a later appearance does not draw again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public abstract class AbstractGachaViewController : AppViewController
  {
    /// <summary>
    /// These are given at construction, and subclasses send them with their draw request.
    /// </summary>
    protected int mTimes;
    protected ImmutableGachaModel mGacha;
    /// <summary>
    /// Set by OnGachaSuccess. A non-null value means the draw has been made, and Appear then skips
    /// RetrieveGacha.
    /// </summary>
    protected ImmutableGachaResultModel mResult;

    protected GachaMachineViewController mMachineController;

    protected GachaResultView mResult_mc;

    /// <summary>
    /// Invoked at most once, when the first failure alert is dismissed, and then cleared. When it
    /// is null, dismissing the alert pops this screen instead.
    /// </summary>
    private Action<APIError> mAPIErrorCallback;

    public AbstractGachaViewController(DisplayObjectContainer container, ImmutableGachaModel gacha, int times, Action<APIError> errorCallback)
      : base(container)
    {
      mGacha = gacha;
      mTimes = times;
      mAPIErrorCallback = errorCallback;
      Title = null;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      // Registered here and unregistered in Destroy. While registered, IsConnectablePvPServer
      // answers false.
      PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
      DisconnectPvP();
      TabBarController.TabBar.Hidden = true;
      // A stored result means the draw is done, so returning early keeps a later appearance from
      // sending another request.
      if (mResult != null) {
        return;
      }
      RetrieveGacha();
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      TabBarController.TabBar.Hidden = false;
    }

    public override void Destroy()
    {
      // Restores the tab bar and releases the machine and result views before the base teardown.
      // It also unloads every material loaded through MaterialManager.
      TabBarController.TabBar.Hidden = false;
      PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
      DestroyGachaMachineViewController();
      RemoveResultView();
      MaterialManager.UnloadAllMaterials();
      base.Destroy();
    }

    /// <summary>
    /// Subclasses send the request and must route it to OnGachaSuccess or OnGachaFailure. On the
    /// success path the scene is unlocked only after preloading completes.
    /// </summary>
    protected abstract void RetrieveGacha();

    protected void OnGachaSuccess(ImmutableGachaResultModel result)
    {
      // User state is updated first. One asset id is then collected per card, with duplicates
      // kept.
      UserManager.Instance.UpdateGachaResult(result);
      mResult = result;
      var assetIds = new List<string>();
      mResult.Cards.ForEach((card) => assetIds.Add(card.AssetId));
      // The steps run serially: Main-size assets on tablets or 512 otherwise, then Piece assets,
      // and only then the unlock and the machine animation. So the animation starts only after
      // both preloads finish.
      var routine = Routine2.Serial(
        AssetBundleUtils.PreloadCharas(assetIds, UnityUtils.IsTablet ? "Main" : "512", true),
        AssetBundleUtils.PreloadCharas(assetIds, "Piece", true),
        Routine2.Func(() => {
          MainScene.Instance.Unlock();
          PresentGachaMachineViewController();
        })
      );
      UnityUtils.StartCoroutine(routine);
    }

    protected void OnGachaFailure(APIError apiError)
    {
      // The close handler passes the error to the caller's callback the first time. With no
      // callback, or on any later failure, it pops this controller.
      AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
        if (mAPIErrorCallback != null) {
          mAPIErrorCallback(apiError);
          mAPIErrorCallback = null;
        } else {
          NavigationController.PopViewController();
        }
      }, "關閉");
    }

    protected void RemoveResultView()
    {
      // Does nothing when no result view exists, so both Destroy and the list's close handler can
      // call it.
      if (mResult_mc != null) {
        mResult_mc.Destroy();
        mView_mc.removeChild(mResult_mc);
        mResult_mc = null;
      }
    }

    private bool IsSingleGacha
    {
      get {
        // For example, a one-card result takes the single reveal path, while a ten-card result
        // takes the list path.
        return mResult.Cards.Count == 1;
      }
    }

    private void ShowGachaResultView()
    {
      if (IsSingleGacha) {
        ShowSingleGacha();
      } else {
        ShowMultipleGachas();
      }
    }

    private void PresentGachaMachineViewController()
    {
      TabBarController.TabBar.Hidden = true;
      NavigationController.NavigationBar.Hidden = true;
      // The machine runs on mView_mc and calls FinishGachaMachine when its animation ends.
      mMachineController = new GachaMachineViewController(mResult, FinishGachaMachine, mView_mc);
      mMachineController.Appear(true);
    }

    private void DestroyGachaMachineViewController()
    {
      if (mMachineController != null) {
        mMachineController.Destroy();
        mMachineController = null;
      }
    }

    private void FinishGachaMachine()
    {
      // Hides the machine without destroying it; Destroy releases it later through
      // DestroyGachaMachineViewController.
      mMachineController.Disappear(false);
      TabBarController.TabBar.Hidden = false;
      NavigationController.Title = "轉蛋 結果";
      ShowGachaResultView();
    }

    private void ShowSingleGacha()
    {
      // The single-card sequence is the rarity reveal, then the card detail modal, then
      // FinishSingleGacha once the modal closes.
      PresentCardRarityDisplay(mResult.Cards[0], () => {
        PresentCardDetailModalView(0, () => {
          UnityUtils.StartCoroutine(FinishSingleGacha());
        });
      });
    }

    private IEnumerator FinishSingleGacha()
    {
      // If a username still has to be registered, the flow switches to the PvP battle tab and
      // skips the messages and the reward panel.
      if (FirstPlayHelper.RequiredRegisterUsername) {
        TabBarController.Select(TabContent.PVP_BATTLE);
        yield break;
      }
      yield return ShowMessagesIfExists();
      // A reward opens a panel whose callback pops this screen on UNKNOWN and otherwise jumps to
      // the chosen tab. Without a reward the screen is popped directly.
      if (mResult.LiliaReward != null) {
        var liliaPanel = LiliaNavMainPanelViewController.Create(CameraHelper.ModalLayer, (toContent) => {
          if (toContent == Content.UNKNOWN) {
            NavigationController.PopViewController();
          } else {
            MainSceneHelper.JumpToTabContent(toContent);
          }
        });
        liliaPanel.ShowWhenCompletedStatus(mResult.LiliaReward);
      } else {
        NavigationController.PopViewController();
      }
    }

    private void ShowMultipleGachas()
    {
      // Both bars stay locked until the after-info callback or the close callback unlocks them.
      NavigationController.NavigationBar.Lock(true);
      if (TabBarController != null) {
        TabBarController.TabBar.Lock(true);
      }

      // The first callback hides the list while a card's rarity reveal plays, then calls
      // ShowNextCard and shows the list again. The second shows messages and bingo, then unlocks
      // the bars and the list. The third unlocks the bars, removes the list and pops the screen.
      // The fourth opens the detail modal and reloads that index when it closes.
      mResult_mc = new GachaResultView(mResult.Cards, (index) => {
        // Ignores a reveal request that arrives after RemoveResultView has cleared the view.
        if (mResult_mc == null) {
          return;
        }
        mResult_mc.visible = false;
        PresentCardRarityDisplay(mResult.Cards[index], () => {
          mResult_mc.ShowNextCard();
          mResult_mc.visible = true;
        });
      }, () => {
        UnityUtils.StartCoroutine(ShowAfterInfo(() => {
          NavigationController.NavigationBar.Lock(false);
          if (TabBarController != null) {
            TabBarController.TabBar.Lock(false);
          }
          mResult_mc.Lock(false);
        }));
      }, () => {
        NavigationController.NavigationBar.Lock(false);
        if (TabBarController != null) {
          TabBarController.TabBar.Lock(false);
        }
        RemoveResultView();
        NavigationController.PopViewController();
      }, (selectedIndex) => {
        PresentCardDetailModalView(selectedIndex, () => {
          mResult_mc.ReloadAtIndex(selectedIndex);
        });
      });
      mView_mc.addChild(mResult_mc);
      // The list starts locked, and only the second callback's unlock releases it.
      mResult_mc.Lock(true);
    }

    private void PresentCardRarityDisplay(ImmutableCardModel card, Action completeCallback)
    {
      NavigationController.NavigationBar.Hidden = true;
      if (TabBarController != null) {
        TabBarController.TabBar.Hidden = true;
      }
      // Declared before construction so that the close lambda can refer to the view it removes.
      CharacterRarityView rarity_mc = null;
      CameraHelper.Activate3Ds(true);
      // On close the view is removed and the title and tab bar are restored. The 3D stages, the
      // back 2D stage and the background hiding are turned off, and then completeCallback runs.
      rarity_mc = new CharacterRarityView(CameraHelper.Back2DStage, card.AssetId, card.RarityType, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer, () => {
        rarity_mc.Destroy();
        CameraHelper.ModalLayer.removeChild(rarity_mc);
        NavigationController.NavigationBar.Title = "轉蛋 結果";
        if (TabBarController != null) {
          TabBarController.TabBar.Hidden = false;
        }
        CameraHelper.Activate3Ds(false);
        CameraHelper.ActivateBack2D(false);
        MainScene.Instance.HiddenBackground = false;
        completeCallback();
      }, 5000f);
      CameraHelper.ModalLayer.addChild(rarity_mc);
      CameraHelper.ActivateBack2D(true);
      MainScene.Instance.HiddenBackground = true;
    }

    private void PresentCardDetailModalView(int index, Action closeCallback)
    {
      PresentPosessionCardDetail(mResult.Cards[index] as MutableCardModel, null, true, closeCallback);
    }

    private bool IsConnectablePvPServer()
    {
      // Reports not connectable for as long as this screen is registered.
      return false;
    }

    private IEnumerator ShowAfterInfo(Action completeCallback)
    {
      // Waits half a second, then shows messages, then the bingo board, then calls
      // completeCallback. Each step waits for the previous panel to close.
      yield return new WaitForSeconds(0.5f);
      yield return ShowMessagesIfExists();
      yield return ShowBingoIfExists();
      completeCallback();
    }

    private IEnumerator ShowMessagesIfExists()
    {
      // A null or empty message list finishes at once.
      if (mResult.ResultMessageList == null || mResult.ResultMessageList.IsEmptyMessage) {
        yield break;
      }
      // The panel's callback clears this flag, and WaitWhile checks it each frame, so the caller
      // resumes only after the panel closes.
      var waiting = true;
      ResultMessagesViewController.Create(mResult.ResultMessageList, (content) => {
        waiting = false;
      });
      yield return new WaitWhile(() => waiting);
    }

    private IEnumerator ShowBingoIfExists()
    {
      if (mResult.Bingo == null) {
        yield break;
      }
      var waiting = true;
      // Same wait pattern as the messages: the board's close callback clears the flag.
      var controller = new GachaBingoViewController(CameraHelper.ModalLayer, mResult.Bingo, () => {
        waiting = false;
      });
      controller.Appear(true);
      yield return new WaitWhile(() => waiting);
    }
  }
}
