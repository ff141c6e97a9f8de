/*
 * Controls the colosseum screen for one battle area. Appear adds a description button for cup
 * colosseums and runs an appear task with four steps, passed in this order: fetch the area detail
 * when rewards are missing, play event audio, load the COLOSSEUM bundle, then refresh, unlock and
 * build the ColosseumView. The view's callbacks lead to a card detail screen, the cup deck editor,
 * or a battle check. That check ends either in starting readiness or in a PvP connection. The
 * fetched detail replaces mArea and is also passed to the VsPlayerModel when one was given.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System.Collections;
    using System;
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using Routine = EvdeMex.App.ReversiD.Utils.Routine;
    using UnityEngine;

    public class ColosseumViewController : AbstractBattleDetailViewController
    {
        /// <summary>
        /// May be null. When it is set, it receives the detailed area fetched by
        /// RetrieveColosseumDetail.
        /// </summary>
        private VsPlayerModel mVsPlayerModel;
        private ColosseumView mColosseumView_mc;

        public ColosseumViewController(
            DisplayObjectContainer container, VsPlayerModel vsPlayerModel,
            BattleAreaModel area) : base(container, Content.PVP_COLOSSEUM, area)
        {
            mVsPlayerModel = vsPlayerModel;
        }

        /// <summary>
        /// Reads mArea, so once the detail fetch replaces mArea, this reflects the fetched area.
        /// </summary>
        public bool IsDairyColosseum
        {
            get
            {
                return mArea.IsDairyColosseum;
            }
        }

        /// <summary>
        /// 画面遷移後のビューコントローラの呼び出しのイベント処理ハンドラ.
        /// </summary>
        /// <param name="animated">アニメーションを伴うかどうか</param>
        /// <param name="destinationContent">遷移先のコンテンツの種類</param>
        /// <param name="navigationOptions">ナビゲーションオプション</param>
        public override void Appear(bool animated, Content destinationContent =
            Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Only cup colosseums get a description item in the navigation bar.
            if (mArea.IsCupColosseum)
            {
                AddNavigationBarRightItemDescription(mArea.DescriptionURL);
            }
            StartAppearTask();
        }


        /// <summary>
        /// 表示時の処理タスクを開始します.
        /// </summary>
        protected void StartAppearTask()
        {
            // The scene stays locked until the final step. That step runs after the detail fetch,
            // the audio and the bundle load.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                RetrieveColosseumDetail(),
                PlayEventAudioIfRequired(),
                LoadSwfBundles(LinkageSWF.COLOSSEUM),
                Routine.Func(() =>
            {
                UpdateBattleAreaModel();
                MainScene.Instance.Unlock();
                AddViews();
            }));
        }

        protected override void AddViews()
        {
            base.AddViews();
            Rect contentRect = GetContentRect();

            // Read before the view is built so that its animation can take into account a reward
            // received just before this screen.
            bool didGetReward = CurrentNavigationOptions.DidGetRewardByColosseumJustBefore(mArea);
            mColosseumView_mc = new ColosseumView(
                contentRect, mArea,
            (reward) =>
            {
                // Tapping a reward turns its card into a mutable card model and opens the card
                // detail screen for it.
                PresentOthersCardDetail(reward.Card.CopyAsMutableCardModel(), null);
            },
            () =>
            {
                PresentModalEditDeckView();
            },
            () =>
            {
                CheckCanPlayBattle();
            });
            mView_mc.addChild(mColosseumView_mc);

            // For the daily colosseum, the animation waits until ShowLiliaNavPanelIfRequired calls
            // back. Other colosseums start it at once, with the same arguments.
            if (IsDairyColosseum)
            {
                ShowLiliaNavPanelIfRequired(
                    LiliaStatusBit.DAIRY_COLOSSEUM, () => {
                        mColosseumView_mc.StartAnimation(didGetReward, true, 0f);
                    });
            }
            else
            {
                mColosseumView_mc.StartAnimation(didGetReward, true, 0f);
            }

        }

        protected override void RemoveViews()
        {
            // The field is cleared after removal so that a later RemoveViews skips this block.
            base.RemoveViews();
            if (mColosseumView_mc != null)
            {
                mColosseumView_mc.Destroy();
                mView_mc.removeChild(mColosseumView_mc);
                mColosseumView_mc = null;
            }
        }

        private void CheckCanPlayBattle()
        {
            // The checks run in this order: a valid session, rewards not all received, then the
            // stamina-based check. The first failure stops the rest.
            if (!ValidateInSession())
            {
                return;
            }

            // When every reward is already received, an alert is shown and no battle starts.
            if (BattleAreaHelper.IsAllRewardsReceived(mArea))
            {
                AlertsFactory.CreateAlreadyClearColosseum(
                    CameraHelper.AlertLayer);
                return;
            }

            int staminaNow = BattleAreaHelper.GetBattleStaminaNow(mArea);

            // 1. チェック: バトル不可理由があるか
            CheckCanPlayBattle(staminaNow, (newReason) =>
            {
                // NONE means nothing blocks play, so readiness starts. Any other reason leads to
                // ConnectPvP instead.
                if (newReason == BattleDisableReason.NONE)
                {
                    StartReady();
                    return;
                }

                ConnectPvP();
            });
        }

        private IEnumerator RetrieveColosseumDetail()
        {

            // An area that already carries rewards skips the request, so the API is called only
            // when Rewards is null or empty.
            if (mArea.Rewards != null && mArea.Rewards.Count > 0)
            {
                yield break;
            }

            var waiting = true;
            var api = new ColosseumDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, BattleAreaModel detailArea) =>
                {
                    waiting = false;

                    if (mVsPlayerModel != null)
                    {
                        mVsPlayerModel.UpdateBattleArea(detailArea);
                    }
                    // Replacing mArea here makes every later step that reads mArea, including
                    // AddViews, use the detailed area.
                    mArea = detailArea;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On error the scene is unlocked and an API error alert is shown, with an
                    // empty handler for its button.
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer, apiError, (alert, index) => {},
                        "關閉");
                }
            );

            // The request is keyed by the area id. The loop below yields each frame until the
            // success callback clears waiting.
            api.Send(mArea.Id);
            while (waiting)
            {
                yield return null;
            }
        }

        protected void PresentModalEditDeckView(int targetDeckNo = 0)
        {
            // Opens the deck editor with the CUP deck type and the CP ready type for this area.
            // Its completion handler is empty, so the views are not rebuilt afterwards.
            PresentEventDeckModalNavigationController(
                DeckType.CUP,
                targetDeckNo,
                PvPReadyType.CP,
                mArea,
                true,
                false,
                (sender) =>
                {
                }
            );
        }

        private void StartReady()
        {
            // Starts PvP readiness for this colosseum from a ready-info model built on the current
            // mArea.
            PvPReadyHelper.StartColosseum(new ColosseumReadyInfoModel(mArea));
        }
    }
}
