/*
 * Shows the end-of-battle screen for cup matches. After a tap it hides the opponent and the report
 * button, then builds a bonus detail panel and animates its result and four bonus rows. Depending
 * on the outcome it may show rewards, and it always continues to experience and rank-up effects. A
 * flag per row ties the parallel row animations to input: background events are turned off when
 * the rows start and turned back on only once every row has reported completion. Until then, calls
 * to StartStageEffects do nothing.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
    public class CupResultView : EventResultView
    {
        private const float CUP_VIEW_MIN_SCALE = 0f;
        /// <summary>
        /// This is not const because the constructor picks the value by device and outcome, and
        /// HideCupResult starts its shrink from it.
        /// </summary>
        private float CUP_VIEW_MAX_SCALE = 1f;
        /// <summary>
        /// Set in BuildCupResult and read by HideCupResult, so hiding relies on building having run
        /// first.
        /// </summary>
        private DetailView cupDetailView;
        private MovieClip touchEventArea;

        private CupBonusResultStageEffect bonusResultStageEffect;
        /// <summary>
        /// Holds one flag per bonus row. All flags start false, and the rows count as complete only
        /// when every one is true.
        /// </summary>
        private Dictionary<EffectEnum, bool> effectStatus;

        public CupResultView(
            MovieClip asset,
            DisplayObject opponentView,
            BattleResult result,
            RewardRegistry rewardRegistry,
            bool isRecovering
        ) : base(asset, opponentView, result, rewardRegistry, isRecovering) {
            rewardsViewContainer = new DisplayObjectContainer();
            effectStatus = new Dictionary<EffectEnum, bool> {
                { EffectEnum.WIN_COUNT, false },
                { EffectEnum.CONTINUOUS_WIN, false },
                { EffectEnum.RANK_DIFF, false },
                { EffectEnum.TOTAL_BONUS, false },
            };
            bonusResultStageEffect = new CupBonusResultStageEffect(result);
            // Because && binds tighter than ||, this reads as tablet and (LOSE, or WIN without a
            // reward). A tablet loss gives 0.75, a tablet win with a reward gives 1, and any phone
            // gives 1.
            CUP_VIEW_MAX_SCALE = UnityUtils.IsTablet && (result == BattleResult.LOSE || result == BattleResult.WIN && !MainBattleBridge.HasReward()) ? 0.75f : 1f;
            // The inherited reward scale is 0.8 on a tablet with no rank-up effects, and 1
            // otherwise.
            REWARD_VIEW_MAX_SCALE = UnityUtils.IsTablet && !HasRankUpStageEffects ? 0.8f : 1f;
        }

        protected override void SetNavigation()
        {
            nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CUP);
            nav.scaleX = nav.scaleY = 1 / UniSWFUtils.fluidScale;
            // Inserted just below the header's top child so the bar sits under the
            // topmost layer.
            header.addChildAt(nav, header.numChildren - 1);
            // Shifts the bar left by half its already-scaled width, which centres it on the
            // header's origin.
            nav.x = nav.width / 2f * -1;
        }

        public static IDisplay Create(
            DisplayObject opponentView,
            BattleResult result,
            RewardRegistry rewardRegistry,
            bool isRecovering
        )
        {
            return new CupResultView(opponentView: opponentView, result: result, rewardRegistry: rewardRegistry, asset: LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), isRecovering: isRecovering);
        }

        protected override IEnumerator WinTask()
        {
            // On a win with a reward, the player taps, the cup panel shrinks away and the rewards
            // appear; a second tap and hiding the reward view follow only if rank-up effects come
            // next. On a win with no reward, the panel is tapped away only when rank-up effects
            // follow.
            return Routine2.Serial(
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                CupResult(),
                MainBattleBridge.HasReward() ? Routine2.Serial(WaitTap(), HideCupResult(), ShowRewardView(), HasRankUpStageEffects ? Routine2.Serial(WaitTap(), HideRewardView()) : Routine2.Empty()) : HasRankUpStageEffects ? Routine2.Serial(WaitTap(), HideCupResult()) : Routine2.Empty(),
                ExpAndRankUp()
            );
        }

        protected override IEnumerator LoseTask()
        {
            // Same as a win with no reward: the panel is tapped away only when rank-up effects
            // follow, otherwise it stays through ExpAndRankUp.
            return Routine2.Serial(
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                CupResult(), HasRankUpStageEffects ? Routine2.Serial(WaitTap(), HideCupResult()) : Routine2.Empty(),
                ExpAndRankUp()
            );
        }

        private IEnumerator CupResult()
        {
            // Building runs inside a Func step, so the panel is made when the sequence reaches
            // this point rather than when WinTask or LoseTask assemble the routine.
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    BuildCupResult();
                }),
                ShowCupResult()
            );
        }

        private bool IsCupEffect { get; set; }

        private void BuildCupResult()
        {
            cupDetailView = bonusResultStageEffect.BuildResult(Result);
            // The listener removes itself, so the centring runs only the first time the panel
            // reaches the stage.
            cupDetailView.addEventListener(CEvent.ADDED_TO_STAGE, e =>
            {
                cupDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // Targets the screen centre raised by 20 pixels; on a 1080 by 1920 screen that is
                // (540, 940), which is then converted into this view's coordinates. The halves use
                // integer division.
                var screen_v = new Vector2(Screen.width / 2, Screen.height / 2 - 20);
                var local_v = globalToLocal(screen_v);
                cupDetailView.x = (float)local_v.x;
                cupDetailView.y = (float)local_v.y;
            });
            addChild(cupDetailView);
            touchEventArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
            touchEventArea.mouseEnabled = true;
            // The tap area is stretched to the full screen size.
            touchEventArea.width = Screen.width;
            touchEventArea.height = Screen.height;
        }

        private IEnumerator ShowCupResult()
        {
            // Lazy defers building the sequence until the step starts, so the bonus values read in
            // the row methods are fetched at that moment.
            return Routine2.Lazy(() =>
            {
                // Marking the cup effect and blocking background events keeps StartStageEffects
                // inert. The panel's result plays first, then the four rows start in parallel at
                // 0, 0.2, 0.4 and 0.6 seconds, and each row flips its own flag when it finishes.
                return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        IsCupEffect = true;
                        SetBGEventEnable(false);
                    }),
                    bonusResultStageEffect.ShowResult(PvPType.CUP),
                    Routine2.Parallel(
                        ShowWinContainer(),
                        Routine2.Then(0.2f,
                            ShowContinuousWinContainer()
                        ),
                        Routine2.Then(0.4f,
                            ShowDiffContainer()
                        ),
                        Routine2.Then(0.6f,
                            ShowTotalBonusContainer()
                        )
                    )
                );
            });
        }

        private IEnumerator HideCupResult()
        {
            return Routine2.Lazy(() =>
            {
                // Shrinks the panel from its max scale to 0 over 0.2 seconds with no delay, then
                // detaches it. Lazy creates the tween only when this step is reached.
                return Tween.Create(CUP_VIEW_MAX_SCALE, CUP_VIEW_MIN_SCALE, 0.2f, 0f, Easing.easeInExpo).
                    OnUpdate((v) =>
                    {
                        cupDetailView.scaleX = cupDetailView.scaleY = v;
                    }).
                    OnComplete(() =>
                    {
                        cupDetailView.RemoveFromDisplayList();
                    }).
                    ToRoutine();
            });
        }

        private void UpdateEffectStatus(EffectEnum targetEnum, bool value)
        {
            // Storing false only records it; background events come back only on an update that
            // leaves every flag true.
            effectStatus[targetEnum] = value;
            if (CompleteEffects())
            {
                SetBGEventEnable(true);
            }
        }

        private bool CompleteEffects()
        {
            // True when no flag is false. The key set is fixed at construction, so this means
            // every row has finished.
            return !effectStatus.Any(x => !x.Value);
        }

        private IEnumerator ShowWinContainer()
        {
            // WIN_COUNT is marked only after the row's animation completes.
            return Routine2.Serial(
                bonusResultStageEffect.ShowWinContainer(PvPType.COLOSSEUM),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.WIN_COUNT, true);
                })
            );
        }

        private IEnumerator ShowContinuousWinContainer()
        {
            // Read when this method is called, which is when the lazy body of ShowCupResult runs.
            int winCount = MainBattleBridge.ContinuousWinCountBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowContinuousWinContainer(winCount),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                })
            );
        }

        private IEnumerator ShowDiffContainer()
        {
            int diffCount = MainBattleBridge.RankDiffCountBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowDiffContainer(diffCount),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.RANK_DIFF, true);
                })
            );
        }

        private IEnumerator ShowTotalBonusContainer()
        {
            int totalBonus = MainBattleBridge.TotalBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowTotalBonusContainer(totalBonus),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.TOTAL_BONUS, true);
                })
            );
        }

        protected override void StartStageEffects()
        {
            // While a cup effect is running with rows still unfinished, the call leaves waiting
            // unchanged.
            if (IsCupEffect && !CompleteEffects())
            {
                return;
            }

            // Otherwise it clears the inherited waiting flag and ends the cup effect, so later
            // calls go straight through.
            waiting = false;
            IsCupEffect = false;
        }
    }
}
