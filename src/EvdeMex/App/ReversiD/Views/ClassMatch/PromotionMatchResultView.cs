/*
 * Builds the result screen for a promotion (class) match on top of the shared PvP result view and
 * plays its reveal sequence. Show composes one serial routine: it shows the container, builds and
 * pops in a points panel, shows reward alerts, and on a win may swap in a master plate before the
 * base experience and rank-up step and the back button. The panel, the plate and every branch read
 * the ClassMatch state of PvP.Instance.ClassMatchRegistProxy. The mediator and plate fields stay
 * null until their build methods run during the sequence.
 */
using System.Collections;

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


namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    /**
     * クラスマッチの結果ビュー
     */
    public class PromotionMatchResultView : PvPResultView
    {
        private PromotionalMatchInfoMediator _mediator;
        private Main.Views.ClassMatchMasterPlateView _classMatchMasterView;

        public PromotionMatchResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
            : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
        }

        /// <summary>
        /// Creates the view from the "cont" clip of the BATTLE_CLEAR linkage and passes the other
        /// arguments to the base constructor unchanged.
        /// </summary>
        public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            var view = new PromotionMatchResultView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        /// <summary>
        /// The ternaries on Result and the ClassMatch flags are evaluated once, while the sequence
        /// is being composed, so the branch taken is fixed by the flags at the moment Show is
        /// called. On a win with increased achievement, the points panel shrinks away and the
        /// master plate appears, followed by the master and stock alerts. On a win without it, only
        /// the stock alert step runs. When no stock reward exists, background input is re-enabled
        /// and one tap is awaited instead. On a loss, the panel is hidden only when
        /// HasRankUpStageEffects is true.
        /// </summary>
        public override IEnumerator Show()
        {
            // Each argument routine is constructed here, but only the steps wrapped in Func or
            // Lazy delay their work until they are reached.
            return Routine2.Serial(
                Routine2.Parallel(ShowContainer(), ShowReportBtn()),
                Routine2.Func(() =>
                {
                    // The mediator is created at this step, after the first tap setup, so the
                    // later steps that use it must read the field at run time rather than at
                    // composition.
                    BuildPromotionMatchResult();
                }),
                WaitTap(),
                Routine2.Parallel(HideOpponent(), HideReportBtn()),
                ShowPromotionMatchPoint(),
                PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasClassUpReward ? ShowClassUpRewardAlert() : WaitTap(),
                Result == BattleResult.WIN ? 
                (
                    PvP.Instance.ClassMatchRegistProxy.ClassMatch.IsIncreasedAchivement ?
                    Routine2.Serial(
                        HidePromotionMatchPoint(),
                        ShowClassMatchMaster(),
                        PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasMasterReward ? ShowMasterRewardAlert() : Routine2.Empty(),
                        PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward ? ShowStockRewardAlert() :
                        Routine2.Serial(
                            Routine2.Func(() => { SetBGEventEnable(true); }),
                            WaitTap()
                        ),
                        HasRankUpStageEffects ? HideClassMatchMasterView() : Routine2.Empty()
                    ) :
                    Routine2.Serial(
                        PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward ? ShowStockRewardAlert() :
                        Routine2.Serial(
                            Routine2.Func(() => { SetBGEventEnable(true); }),
                            WaitTap()
                        ),
                        HasRankUpStageEffects ? HidePromotionMatchPoint() : Routine2.Empty()
                    )
                ) :
                (
                    HasRankUpStageEffects ? HidePromotionMatchPoint() : Routine2.Empty()
                ),
                ExpAndRankUp(),
                Routine2.Parallel(ShowBackBtn())
            );
        }

        /// <summary>
        /// Each of the three alerts hands one reward list from ClassMatch to
        /// MainBattleBridge.ShowClassMatchReward and returns its routine.
        /// </summary>
        private IEnumerator ShowClassUpRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassUpRewards);
        }

        private IEnumerator ShowMasterRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.MasterRewards);
        }

        private IEnumerator ShowStockRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }

        /// <summary>
        /// Background input is switched off for the pop-in and the panel's effect, then switched
        /// back on, so taps cannot advance the screen mid-animation.
        /// </summary>
        private IEnumerator ShowPromotionMatchPoint()
        {
            return Routine2.Serial(
                Routine2.Func(() => { SetBGEventEnable(false); }),
                Routine2.Lazy(ShowPromotionalMatchResult),
                Routine2.Func(() => { SetBGEventEnable(true); })
            );
        }

        /// <summary>
        /// The panel shrinks from _contentScale to 0 over 0.3 seconds. On completion it is hidden
        /// and disposed, so it must not be shown again afterwards.
        /// </summary>
        private IEnumerator HidePromotionMatchPoint()
        {
            return Routine2.Serial(
                Routine2.Func(() => { SetBGEventEnable(false); }),
                Routine2.Serial(
                    Tween.Create(_contentScale, 0, 0.3f, 0, Easing.easeOutBack)
                        .OnStart(() => { _mediator.visible = true; })
                        .OnUpdate((float v) => { _mediator.scaleX = _mediator.scaleY = v; })
                        .OnComplete(() => { _mediator.visible = false; _mediator.Dispose(); })
                        .ToRoutine()
                ),
                Routine2.Func(() => { SetBGEventEnable(true); })
            );
        }

        /// <summary>
        /// The panel starts hidden and is only made visible by the OnStart of the show tween.
        /// </summary>
        private void BuildPromotionMatchResult()
        {
            _mediator = new PromotionalMatchInfoMediator(new PromotionalMatchInfoMediatorDTO(PvP.Instance.ClassMatchRegistProxy));
            _mediator.visible = false;
            _mediator.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) =>
            {
                // The listener removes itself so that the layout and the 100-unit shift are
                // applied only on the first addition to the stage.
                _mediator.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_mediator);
                _mediator.y -= 100;
            });
            addChild(_mediator);
        }

        /// <summary>
        /// The inner delegate defers _mediator.StartEffect() until the step runs, by which point
        /// BuildPromotionMatchResult has assigned _mediator. The panel scales from 0 to
        /// _contentScale in 0.4 seconds, pauses for 0.5 seconds, then plays its effect.
        /// </summary>
        private IEnumerator ShowPromotionalMatchResult()
        {
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    Tween.Create(0, _contentScale, 0.4f, 0, Easing.easeOutBack)
                        .OnStart(() => { _mediator.visible = true; })
                        .OnUpdate((float v) => { _mediator.scaleX = _mediator.scaleY = v; })
                        .ToRoutine(),
                    Routine2.Wait(0.5f),
                    _mediator.StartEffect()
                );
            });
        }

        /// <summary>
        /// The DTO and the plate are both created when this method is called, which Show does while
        /// composing the sequence, not when this step is reached.
        /// </summary>
        private IEnumerator ShowClassMatchMaster()
        {
            var dto = new ClassMatchRegistDTO(PvP.Instance.ClassMatchRegistProxy.ClassMatch);

            BuildClassMatchMaster();

            return Routine2.Serial(
                _classMatchMasterView.Show(dto)
            );
        }

        private void BuildClassMatchMaster()
        {
            _classMatchMasterView = new Main.Views.ClassMatchMasterPlateView();
            // Same one-shot layout as the promotion panel: the plate is centred, then moved up 100
            // units.
            _classMatchMasterView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) =>
            {
                _classMatchMasterView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_classMatchMasterView);
                _classMatchMasterView.y -= 100;
            });
            addChild(_classMatchMasterView);
        }

        /// <summary>
        /// The plate shrinks from scale 1 to 0 over 0.2 seconds and is then detached from the
        /// display list.
        /// </summary>
        private IEnumerator HideClassMatchMasterView()
        {
            return Routine2.Lazy(() =>
            {
                return Tween.Create(1f, 0, 0.2f, 0, Easing.easeInExpo)
                    .OnUpdate((float v) => { _classMatchMasterView.scaleX = _classMatchMasterView.scaleY = v; })
                    .OnComplete(() => { UniSWFUtils.RemoveFromDisplayList(_classMatchMasterView); })
                    .ToRoutine();
            });
        }

        protected override IEnumerator ExpAndRankUp()
        {
            return Routine2.Serial(
                base.ExpAndRankUp()
            );
        }

        protected override void SetNavigation()
        {
            // The bar's scale is the reciprocal of fluidScale. For example, a fluidScale of 2
            // gives a scale of 0.5.
            nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CLASS_MATCH);
            nav.scaleX = nav.scaleY = 1 / UniSWFUtils.fluidScale;
            // Inserted just below the header's top child.
            header.addChildAt(nav, header.numChildren - 1);
            // A negative half-width puts the bar's horizontal centre on the header's origin. For
            // example, a width of 400 gives x = -200.
            nav.x = nav.width / 2 * -1;
        }
    }
}
