/*
 * Runs the result screen for a ranked class match. The screen builds a ranking detail view and
 * plays its stage effect, branches on win, stock rewards and class-down, then runs experience and
 * rank-up and shows the back button. Show chains every step as a Routine2 coroutine, so each step
 * waits for the one before it. The ranking detail view and the class info mediator live in fields
 * that the build, show and hide routines share. Each view must be built before the routines that
 * tween it are run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views.ClassMatch.Mediator;
using pumpkin.display;
using pumpkin.events;
using TouchScript.Gestures;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    public class RankingMatchResultView : ClassMatchResultView
    {
        private DetailView _rankingDetailView;
        private RankingBonusResultStageEffect _rankingResultStageEffect;
        private ClassInfoMediator _classInfoMediator;
        /// <summary>
        /// Start scale for the shrink tween in HideRankingPoint, which assumes the ranking view
        /// sits at scale 1.
        /// </summary>
        private readonly float RANKING_VIEW_MAX_SCALE = 1;
        public RankingMatchResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            _rankingResultStageEffect = new RankingBonusResultStageEffect(result);
            // Drops the continuous-win entry from the base class's effect set for this match type.
            _effectStatus.Remove(EffectEnum.CONTINUOUS_WIN);
        }

        public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            // The view's asset is the "cont" clip from the BATTLE_CLEAR linkage.
            var view = new RankingMatchResultView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        public override IEnumerator Show()
        {
            // Arguments are evaluated when Show is called. HasStockReward, IsClassDown and
            // HasRankUpStageEffects are read at that moment, not when their steps run.
            // RankingResult() also builds and adds the detail view at that moment. On a win,
            // either the stock-reward alert plays or background taps are enabled for a tap. On a
            // class-down loss, the class info view appears after a tap, followed by a 0.4s pause.
            // In either case, views are shrunk away only if rank-up effects follow.
            return Routine2.Serial(
                        Routine2.Parallel(
                            ShowContainer(),
                            ShowReportBtn()
                        ),
                        WaitTap(),
                        Routine2.Parallel(
                            HideOpponent(),
                            HideReportBtn()
                        ),
                        RankingResult(),
                        Result == BattleResult.WIN
                            ? Routine2.Serial(
                                PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward
                                ? ShowStockRewardAlert()
                                : Routine2.Serial(
                                    Routine2.Func(() => SetBGEventEnable(true)),
                                    WaitTap()),
                                HasRankUpStageEffects ? HideRankingPoint() : Routine2.Empty())
                            : Routine2.Serial(
                                PvP.Instance.ClassMatchRegistProxy.IsClassDown
                                ? Routine2.Serial(
                                    WaitTap(),
                                    HideRankingPoint(),
                                    ShowClassMatchView(),
                                    Routine2.Wait(0.4f),
                                    HasRankUpStageEffects ? HideClassMatchMediator() : Routine2.Empty())
                                : Routine2.Serial(
                                    HasRankUpStageEffects ? HideRankingPoint() : Routine2.Empty())),
                        ExpAndRankUp(),
                        ShowBackBtn()
                    );
        }

        IEnumerator ShowStockRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }

        IEnumerator ShowClassMatchView()
        {
            // The DTO is built when ShowClassMatchView is called, while Show assembles the
            // sequence.
            var dto = new ClassMatchRegistDTO(PvP.Instance.ClassMatchRegistProxy.ClassMatch);
            return Routine2.Serial(
                        Routine2.Func(BuildExpAndClassUp),
                        ShowClassInfoMediator(dto),
                        Routine2.Func(() => SetBGEventEnable(true))
                    );
        }

        void BuildExpAndClassUp()
        {
            // The mediator starts hidden so it stays unseen until the scale-in tween's OnStart
            // runs.
            _classInfoMediator = new ClassInfoMediator(new ClassInfoMediatorDTO(PvP.Instance.ClassMatchRegistProxy));
            _classInfoMediator.visible = false;
            _classInfoMediator.addEventListener(CEvent.ADDED_TO_STAGE, _ =>
            {
                // The listener removes itself, so centring and the 50-pixel lift happen only on
                // the first add to stage.
                _classInfoMediator.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_classInfoMediator);
                _classInfoMediator.y -= 50;
            });
            addChild(_classInfoMediator);
        }
        IEnumerator ShowClassInfoMediator(ClassMatchRegistDTO classup)
        {
            // Lazy is required here. _classInfoMediator is only created by BuildExpAndClassUp, one
            // step earlier, and StartEffect() would otherwise be called on a null field. The
            // mediator scales from 0 to _contentScale over 0.4s with an overshoot ease.
            return Routine2.Lazy(() => Routine2.Serial(
                Tween.Create(0, _contentScale, 0.4f, 0, Easing.easeOutBack)
                    .OnStart(() => _classInfoMediator.visible = true)
                    .OnUpdate(v => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                    .ToRoutine(),
                _classInfoMediator.StartEffect()));
        }
        IEnumerator HideClassMatchMediator()
        {
            // Background taps are disabled first. The mediator then shrinks from _contentScale to
            // 0 in 0.2s and is disposed and removed only when the tween completes.
            return Routine2.Serial(
                Routine2.Func(() => SetBGEventEnable(false)),
                Routine2.Lazy(() => Tween.Create(_contentScale, 0, 0.2f, 0, Easing.easeInExpo)
                    .OnUpdate(v => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                    .OnComplete(() =>
                    {
                        _classInfoMediator.Dispose();
                        UniSWFUtils.RemoveFromDisplayList(_classInfoMediator);
                    })
                    .ToRoutine()));
        }
        IEnumerator RankingResult()
        {
            BuildRankingMatchResult();
            return Routine2.Serial(
                        ShowRankingResult()
                    );
        }

        void BuildRankingMatchResult()
        {
            _rankingDetailView = _rankingResultStageEffect.BuildResult(Result);
            _rankingDetailView.addEventListener(CEvent.ADDED_TO_STAGE, _ =>
            {
                _rankingDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // Screen.width / 2 is integer division: a 1081-pixel width gives 540. The point
                // sits 20 pixels above the screen's vertical centre and is then converted into
                // this view's local coordinates.
                var point = new Vector2(Screen.width / 2, (Screen.height / 2) - 20);
                point = globalToLocal(point);
                _rankingDetailView.x = point.x;
                _rankingDetailView.y = point.y;
            });
            addChild(_rankingDetailView);
        }

        IEnumerator ShowRankingResult()
        {
            // The detail view plays its effect with background taps disabled. Then the win
            // container and, through Routine2.Then(0.2f, …), the total bonus container run in
            // parallel.
            return Routine2.Lazy(() =>
                Routine2.Serial(
                    Routine2.Func(() => SetBGEventEnable(false)),
                    _rankingResultStageEffect.ShowResult(PvPType.CLASS_MATCH),
                    Routine2.Parallel(
                        ShowWinContainer(_rankingResultStageEffect),
                        Routine2.Then(0.2f,
                            ShowTotalBonusContainer(_rankingResultStageEffect)
                        )
                    )
                )
            );
        }

        IEnumerator HideRankingPoint()
        {
            // Shrinks the detail view from 1 to 0 in 0.2s and then removes it from the display
            // list. Unlike the mediator, it is not disposed.
            return Routine2.Lazy(() =>
                Tween.Create(RANKING_VIEW_MAX_SCALE, 0, 0.2f, 0, Easing.easeInExpo)
                    .OnUpdate(v => _rankingDetailView.scaleX = _rankingDetailView.scaleY = v)
                    .OnComplete(() => UniSWFUtils.RemoveFromDisplayList(_rankingDetailView))
                    .ToRoutine());
        }

        protected override void SetNavigation()
        {
            nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CLASS_MATCH);
            // Cancels the fluid scale so the bar keeps its authored size; a fluidScale of 2 gives
            // 0.5.
            nav.scaleX = nav.scaleY = 1 / UniSWFUtils.fluidScale;
            // Inserting at numChildren - 1 places the bar just beneath the header's topmost child.
            header.addChildAt(nav, header.numChildren - 1);
            // Shifting left by half its width centres the bar on the header's origin.
            nav.x = nav.width / 2 * -1;
        }
    }
}
