/*
 * Shows the end-of-battle screen for custom battles. The base display runs first; then a tap hides
 * the opponent and the report button, a bonus detail panel is built and animated with its result
 * and three bonus rows, and the back button appears. A flag per row ties the parallel animations
 * to input: background events are off while the rows play and come back once every flag is true.
 * On any result other than a win, the continuous-win row is not played and its flag is set at
 * once, so completion can still be reached.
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
    public class CustomBattleResultView : ResultView
    {
        private const float CUSTOM_VIEW_MIN_SCALE = 0f;
        /// <summary>
        /// Set by device and outcome in the constructor; it is the starting scale for the shrink in
        /// HideCustomBattleResult.
        /// </summary>
        private float CUSTOM_VIEW_MAX_SCALE = 1f;
        private DetailView customDetailView;
        private MovieClip touchEventArea;

        private CustomBattleBonusResultStageEffect bonusResultStageEffect;
        private Dictionary<EffectEnum, bool> effectStatus;

        public CustomBattleResultView(
            MovieClip asset,
            DisplayObject opponentView,
            BattleResult result,
            RewardRegistry rewardRegistry,
            bool isRecovering
        ) : base(asset, opponentView, result, rewardRegistry, isRecovering) {
            // Holds three flags, one per row, with no rank-difference row.
            effectStatus = new Dictionary<EffectEnum, bool> {
                { EffectEnum.WIN_COUNT, false },
                { EffectEnum.CONTINUOUS_WIN, false },
                { EffectEnum.TOTAL_BONUS, false },
            };
            bonusResultStageEffect = new CustomBattleBonusResultStageEffect(result);
            // Tablet and (LOSE, or WIN without a reward) gives 0.75; a tablet win with a reward,
            // or any phone, gives 1.
            CUSTOM_VIEW_MAX_SCALE = UnityUtils.IsTablet && (result == BattleResult.LOSE || result == BattleResult.WIN && !MainBattleBridge.HasReward()) ? 0.75f : 1f;
        }

        protected override void SetNavigation()
        {
            nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CB);
            nav.scaleX = nav.scaleY = 1 / UniSWFUtils.fluidScale;
            // Placed just below the header's top child, then moved left by half its width so it is
            // centred on the header's origin.
            header.addChildAt(nav, header.numChildren - 1);
            nav.x = nav.width / 2f * -1;
        }

        public static IDisplay Create(
            DisplayObject opponentView,
            BattleResult result,
            RewardRegistry rewardRegistry,
            bool isRecovering
        )
        {
            return new CustomBattleResultView(opponentView: opponentView, result: result, rewardRegistry: rewardRegistry, asset: LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), isRecovering: isRecovering);
        }

        public override IEnumerator Show()
        {
            // base.Show finishes before the first tap is awaited. The panel stays on screen at the
            // end of the sequence, and the back button is shown after all its rows have finished.
            return Routine2.Serial(
                base.Show(),
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                CustomBattleResult(),
                ShowBackBtn()
            );
        }

        private IEnumerator CustomBattleResult()
        {
            // Building runs in a Func step, so the panel is made only when the sequence gets here.
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    BuildCustomBattleResult();
                }),
                ShowCustomBattleResult()
            );
        }

        private bool IsCustomEffect { get; set; }

        private void BuildCustomBattleResult()
        {
            customDetailView = bonusResultStageEffect.BuildResult(Result);
            // Centres the panel once, the first time it reaches the stage, at the screen middle
            // raised by 20 pixels and converted to this view's coordinates; the listener then
            // removes itself.
            customDetailView.addEventListener(CEvent.ADDED_TO_STAGE, e =>
            {
                customDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                var screen_v = new Vector2(Screen.width / 2, Screen.height / 2 - 20);
                var local_v = globalToLocal(screen_v);
                customDetailView.x = (float)local_v.x;
                customDetailView.y = (float)local_v.y;
            });
            addChild(customDetailView);
            touchEventArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
            touchEventArea.mouseEnabled = true;
            touchEventArea.width = Screen.width;
            touchEventArea.height = Screen.height;
        }

        private IEnumerator ShowCustomBattleResult()
        {
            // Lazy delays building this sequence, and the bonus reads in the row methods, until
            // the step starts.
            return Routine2.Lazy(() =>
            {
                // After the result plays, the rows start together: the win count at once,
                // continuous wins at 0.2 seconds only on a win, and the total bonus at 0.4
                // seconds.
                return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        IsCustomEffect = true;
                        SetBGEventEnable(false);
                    }),
                    bonusResultStageEffect.ShowResult(PvPType.CB),
                    Routine2.Parallel(
                        ShowWinContainer(),
                        Result == BattleResult.WIN ? Routine2.Then(0.2f,
                            ShowContinuousWinContainer()
                        ) : Routine2.Func(() =>
                        {
                            // Any result other than a win skips this row but marks it done;
                            // without that, CompleteEffects could never turn true and background
                            // events would stay off.
                            UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                        }),
                        Routine2.Then(0.4f,
                            ShowTotalBonusContainer()
                        )
                    )
                );
            });
        }

        private IEnumerator HideCustomBattleResult()
        {
            return Routine2.Lazy(() =>
            {
                // Shrinks from the max scale to 0 over 0.2 seconds with no delay, then detaches
                // the panel.
                return Tween.Create(CUSTOM_VIEW_MAX_SCALE, CUSTOM_VIEW_MIN_SCALE, 0.2f, 0f, Easing.easeInExpo).
                    OnUpdate((v) =>
                    {
                        customDetailView.scaleX = customDetailView.scaleY = v;
                    }).
                    OnComplete(() =>
                    {
                        customDetailView.RemoveFromDisplayList();
                    }).
                    ToRoutine();
            });
        }

        private void UpdateEffectStatus(EffectEnum targetEnum, bool value)
        {
            // Background events return only on an update that leaves all three flags true.
            effectStatus[targetEnum] = value;
            if (CompleteEffects())
            {
                SetBGEventEnable(true);
            }
        }

        private bool CompleteEffects()
        {
            // True once no flag is false.
            return !effectStatus.Any(x => !x.Value);
        }

        private IEnumerator ShowWinContainer()
        {
            return Routine2.Serial(
                bonusResultStageEffect.ShowWinContainer(PvPType.CB),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.WIN_COUNT, true);
                })
            );
        }

        private IEnumerator ShowContinuousWinContainer()
        {
            // Read when this method runs, which happens only on a win, when the lazy sequence
            // starts.
            int winCount = MainBattleBridge.ContinuousWinCountBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowContinuousWinContainer(winCount),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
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
            // Ignored while the custom effect is running and a row is unfinished; otherwise it
            // clears waiting and ends the custom effect.
            if (IsCustomEffect && !CompleteEffects())
            {
                return;
            }

            waiting = false;
            IsCustomEffect = false;
        }
    }
}
