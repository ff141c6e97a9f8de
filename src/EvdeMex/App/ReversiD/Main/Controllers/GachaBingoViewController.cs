/*
 * Plays the bingo sheet sequence that follows a gacha draw and waits for the player to close it.
 * Appear runs one ordered task. First come the background, the bingo SWF, the gacha audio bank and
 * the board's appear animation. Then come the reward alert and mark for the newly gained cell, the
 * reach or bingo animation and its effect, the bingo reward alert, and finally the board's
 * buttons. Steps that depend on the result skip themselves when GotLocation is -1 or the bingo
 * type is NONE. Closing destroys the views, unloads the audio bank and then calls the optional
 * close callback.
 */
using System;
using System.Collections;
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
  public class GachaBingoViewController : AppViewController
  {
    private ImmutableGachaBingoModel mBingo;

    private BackgroundView mBg_mc;
    private GachaBingoView mBingo_mc;

    /// <summary>
    /// Optional. When given, OnCloseClick runs it after Destroy.
    /// </summary>
    private Action mCloseCallback;

    public GachaBingoViewController(DisplayObjectContainer container, ImmutableGachaBingoModel bingo, Action closeCallback = null)
      : base(container)
    {
      mBingo = bingo;
      mCloseCallback = closeCallback;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      StartAppearTask();
    }

    public override void Destroy()
    {
      mView_mc.removeChild(mBg_mc);
      mBg_mc = null;
      mBingo_mc.Destroy();
      mView_mc.removeChild(mBingo_mc);
      mBingo_mc = null;
      // Unloads the audio bank that StartAppearTask loaded.
      AudioUtils.UnloadBank(AudioBankType.MAIN_GACHA);
      base.Destroy();
    }

    private void StartAppearTask()
    {
      // Each step starts only after the previous one finishes. The alert steps wait until their
      // close callbacks clear a flag, so the buttons are enabled only after every alert has
      // closed.
      RunAppearTask(
        Routine.Func(() => {
          AddBackground();
        }),
        LoadSwfBundles(LinkageSWF.GACHA_BINGO),
        AssetOperationManager.CreateOperationAndWait(() => AudioUtils.LoadBank(AudioBankType.MAIN_GACHA)),
        AppearBoard(),
        ShowCellReward(),
        ShowGotLocation(),
        ShowReachOrBingo(),
        AppearReachOrBingoEffect(),
        ShowBingoReward(),
        EnableBingoBoard()
      );
    }

    private void AddBackground()
    {
      mBg_mc = new BackgroundView(0.6f, true);
      mView_mc.addChild(mBg_mc);
    }

    private IEnumerator AppearBoard()
    {
      mBingo_mc = new GachaBingoView(mBingo, OnBingoRewardItemClick);
      mView_mc.addChild(mBingo_mc);
      yield return UnityUtils.StartCoroutine(mBingo_mc.Appear());
    }

    private IEnumerator ShowCellReward()
    {
      // A value of -1 means no newly gained cell. Otherwise it indexes RewardLayout; for example,
      // GotLocation 4 shows RewardLayout[4].
      if (mBingo.GotLocation == -1) {
        yield break;
      }
      var waiting = true;
      var alert = new RewardAlert("BINGO格獎勵", 48, mBingo.RewardLayout[mBingo.GotLocation], (sender, index) => {
        waiting = false;
      });
      alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
      // Checked once per frame until the alert's close callback clears the flag.
      while (waiting) {
        yield return null;
      }
    }

    private IEnumerator ShowGotLocation()
    {
      if (mBingo.GotLocation == -1) {
        yield break;
      }
      yield return UnityUtils.StartCoroutine(mBingo_mc.ShowGotLocation());
    }

    private IEnumerator ShowReachOrBingo()
    {
      if (mBingo.BingoType == ImmutableGachaBingoModel.Type.NONE) {
        yield break;
      }
      // REACH and BINGO play different board animations, and any other type plays nothing.
      if (mBingo.BingoType == ImmutableGachaBingoModel.Type.REACH) {
        yield return UnityUtils.StartCoroutine(mBingo_mc.ShowReach());
      } else if (mBingo.BingoType == ImmutableGachaBingoModel.Type.BINGO) {
        yield return UnityUtils.StartCoroutine(mBingo_mc.ShowBingo());
      }
    }

    private IEnumerator AppearReachOrBingoEffect()
    {
      if (mBingo.BingoType == ImmutableGachaBingoModel.Type.NONE) {
        yield break;
      }
      // The effect view exists only for its own animation and is destroyed and removed as soon as
      // that animation ends.
      var bingoEffect = new GachaBingoEffectView(mBingo.BingoType);
      mView_mc.addChild(bingoEffect);
      yield return UnityUtils.StartCoroutine(bingoEffect.Appear());
      bingoEffect.Destroy();
      mView_mc.removeChild(bingoEffect);
      bingoEffect = null;
    }

    private IEnumerator ShowBingoReward()
    {
      // Only a completed bingo gives a reward.
      if (!mBingo.IsBingo) {
        yield break;
      }
      var waiting = true;
      Action<IAlert, int> onCloseCallback = (sender, indexer) => {
        waiting = false;
      };
      // A gacha ticket reward is described in a plain message alert, and every other reward type
      // uses RewardAlert. Both paths share the same close callback.
      if (mBingo.BingoReward.Type == RewardType.GACHA_TICKET) {
        var message = "可獲得抽 " + mBingo.BingoReward.DetailName + " 的機會！";
        Alert.Create(CameraHelper.AlertLayer, "BINGO獎勵", message, onCloseCallback, "關閉", "sfx_sys005");
      } else {
        var alert = new RewardAlert("BINGO獎勵", 48, mBingo.BingoReward, onCloseCallback);
        alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
      }
      while (waiting) {
        yield return null;
      }
    }

    private IEnumerator EnableBingoBoard()
    {
      // Runs last, so the detail and close buttons respond only after every alert in the sequence
      // has been dismissed.
      mBingo_mc.ShowCurrentGotLayout();
      mBingo_mc.SetupDetailButton(OnDetailClick);
      mBingo_mc.SetupCloseButton(OnCloseClick);
      mBingo_mc.EnableButtons(true);
      yield break;
    }

    private void OnBingoRewardItemClick()
    {
      // A card reward opens the card's detail and a gacha ticket reward shows a message alert; any
      // other type does nothing.
      if (mBingo.BingoReward.Type == RewardType.CARD) {
        var mutableCard = mBingo.BingoReward.Card.CopyAsMutableCardModel();
        PresentOthersCardDetail(mutableCard);
      } else if (mBingo.BingoReward.Type == RewardType.GACHA_TICKET) {
        var message = "可以抽" + mBingo.BingoReward.DetailName + " 的機會！";
        Alert.Create(CameraHelper.AlertLayer, "BINGO獎勵", message, null, "關閉", "sfx_sys005");
      }
    }

    private void OnDetailClick(UIButton sender)
    {
      PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mBingo.DescURL);
    }

    private void OnCloseClick(UIButton sender)
    {
      // The views are torn down before the callback runs, so the caller continues with the board
      // already removed.
      Destroy();
      if (mCloseCallback != null) {
        mCloseCallback();
      }
    }
  }
}
