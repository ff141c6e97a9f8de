/*
 * Runs the class-match result screen after a battle as one chained coroutine. Show builds a
 * Routine2 sequence: the opponent result, the class-match point breakdown, the class plate and
 * experience mediator, then, on a win, reward alerts, the master plate and the promotional-match
 * logo, and finally the back button. Each child view is built when needed, added as a child,
 * positioned once when it first reaches the stage, and removed at the end of a shrink tween.
 * Background taps are switched off during animations and back on before each WaitTap, and the
 * three _effectStatus flags switch them on once every bonus container has played. Most steps read
 * live state from PvP.Instance.ClassMatchRegistProxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views.ClassMatch.Mediator;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    public class ClassMatchResultView : PvPResultView
    {
        private DetailView _classMatchDetailView;             // 対戦成績
        private Main.Views.ClassMatchMasterPlateView _classMatchMasterView; // 昇格通知
        /// <summary>
        /// Built by ShowPromotionalMatchStart and cleared by
        /// RemovePromotionalMatchStartStageEffect, so it is null outside that span.
        /// </summary>
        private PromotionalMatchStartLogoEffect _promotionalMatchStartLogoEffect;
        /// <summary>
        /// Created once in the constructor from the battle result and reused for the point
        /// breakdown and all of its bonus containers.
        /// </summary>
        protected ClassMatchBonusResultStageEffect _bonusResultStageEffect;

        /// <summary>
        /// Start scale for the shrink-out tweens of the point breakdown and the class mediator; the
        /// constructor fills it in.
        /// </summary>
        private float CLASSMATCH_VIEW_MAX_SCALE = 1.0f;
        
        private Mediator.ClassInfoMediator _classInfoMediator;   // クラス情報（昇格、降格、経験値）
        
        /// <summary>
        /// One flag per bonus container, all false at first; UpdateEffectStatus switches background
        /// taps on only when all three are true.
        /// </summary>
        protected Dictionary<EffectEnum, bool> _effectStatus;

        public static IDisplay Create(DisplayObject opponentView, BattleResult result,
            Battles.BattleMeta.Models.RewardRegistry rewardRegistry, bool isRecovering)
        {
            // The result screen's root asset is the "cont" clip from the BATTLE_CLEAR linkage; the
            // base class receives it with the other arguments.
            ClassMatchResultView view = new ClassMatchResultView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        public ClassMatchResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, Battles.BattleMeta.Models.RewardRegistry rewardRegistry, bool isRecovering) : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            _effectStatus = new Dictionary<EffectEnum, bool> {
                { EffectEnum.WIN_COUNT, false },
                { EffectEnum.CONTINUOUS_WIN, false },
                { EffectEnum.TOTAL_BONUS, false }
            };
            
            // Example: on a tablet after a LOSE this gives 0.75, and after a WIN with no reward it
            // also gives 0.75; a tablet WIN with a reward, or any result on a phone, gives 1.0.
            CLASSMATCH_VIEW_MAX_SCALE = UnityUtils.IsTablet &&
                                        (result == BattleResult.LOSE ||
                                        (result == BattleResult.WIN && !MainBattleBridge.HasReward())) ? 0.75f : 1.0f;
            _bonusResultStageEffect = new ClassMatchBonusResultStageEffect(result);
        }

        /// <summary>
        /// After the mediator step, a win shows the class-up reward alert if there is one. If
        /// achievement rose, the mediator is hidden and the master plate and the common effects
        /// follow. Otherwise only the common effects run. A loss skips straight to hiding the
        /// mediator when HasRankUpStageEffects is set.
        /// </summary>
        public override IEnumerator Show()
        {
            // Snapshot taken once, when Show is called; the same object feeds both the mediator
            // view and the master plate.
            var classup = new Battles.Models.ClassMatch.ClassMatchRegistDTO(PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch);

            // Arguments are evaluated as soon as Show runs, so every conditional branch (Result,
            // HasClassUpReward, IsIncreasedAchivement, HasRankUpStageEffects) is chosen from the
            // state at that moment. ShowClassMatchMaster builds and adds its plate right away.
            // Steps that need views created later are wrapped in Routine2.Func or Routine2.Lazy.
            return Routine2.Serial(
                // 対戦結果を表示する
                Routine2.Parallel(ShowContainer(), ShowReportBtn())
                ,
                // 対戦相手がいるので、タップを聞けるまではしない
                WaitTap(),
                // 対戦結果を隠す
                Routine2.Parallel(HideOpponent(), HideReportBtn()),
                // クラスマッチポイント表示
                ShowClassMatchPoint(),
                Routine2.Func(BuildExpAndClassUp),
                WaitTap(),
                // クラスマッチポイントの表示をかくす
                HideClassMatchPoint(),
                // クラスマッチの昇降格とExpを表示する
                ShowClassMatchView(classup),
                WaitTap(),
                // クラスアップ
                Result == BattleResult.WIN ?
                    Routine2.Serial(
                        PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasClassUpReward ? ShowClassUpRewardAlert() : Routine2.Empty()
                        ,
                        PvP.Instance.ClassMatchRegistProxy.ClassMatch.IsIncreasedAchivement ? 
                            Routine2.Serial(HideClassMatchMediator(), ShowClassMatchMaster(classup), CommonEffect(),
                                HasRankUpStageEffects ? HideClassMatchMasterView() : Routine2.Empty()) :
                            CommonEffect(),
                        HasRankUpStageEffects ? HideClassMatchMediator() : Routine2.Empty()
                    ) :
                    HasRankUpStageEffects ? HideClassMatchMediator() : Routine2.Empty()
                ,
                ExpAndRankUp(),
                // 戻るボタンを表示する
                Routine2.Parallel(ShowBackBtn())
            );
        }

        /// <summary>
        /// Runs after both wins and losses, and marks the WIN_COUNT flag once the container
        /// animation has finished.
        /// </summary>
        protected IEnumerator ShowWinContainer(ClassMatchBonusResultStageEffect effect)
        {
            return Routine2.Serial(
                effect.ShowWinContainer(PvPType.CLASS_MATCH),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.WIN_COUNT, true);
                })
            );
        }
        
        protected IEnumerator ShowContinuousWinContainer(ClassMatchBonusResultStageEffect effect)
        {
            // Read when ShowClassMatchResult's Lazy body runs, which is just before the containers
            // animate.
            var count = PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.ContinuousWinCountBonus;
            return Routine2.Serial(
                effect.ShowContinuousWinContainer(count),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                })
            );
        }
        
        protected IEnumerator ShowFirstLoseContainer(ClassMatchBonusResultStageEffect effect)
        {
            var count = PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.FirstLoseOffset;
            // When FirstLoseOffset is 0, nothing plays and CONTINUOUS_WIN stays false, so
            // UpdateEffectStatus never re-enables taps; the final step of ShowClassMatchPoint
            // switches them on instead.
            return count == 0 ? Routine2.Empty() : Routine2.Serial(
                effect.ShowFirstLoseContainer(count),
                Routine2.Func(() =>
                {
                    // Marks CONTINUOUS_WIN because the loss path fills the same slot that the
                    // win-streak container fills after a win.
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                })
            );
        }

        protected IEnumerator ShowTotalBonusContainer(ClassMatchBonusResultStageEffect effect)
        {
            var totalBonus = PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.TotalBonus;
            return Routine2.Serial(
                effect.ShowTotalBonusContainer(totalBonus),
                Routine2.Func(() =>
                {
                    UpdateEffectStatus(EffectEnum.TOTAL_BONUS, true);
                })
            );
        }

        /// <summary>
        /// Example: with WIN_COUNT and TOTAL_BONUS true but CONTINUOUS_WIN false, CompleteEffects
        /// returns false and taps stay as they were; the call that sets the last flag is the one
        /// that enables them.
        /// </summary>
        protected void UpdateEffectStatus(EffectEnum targetEnum, bool value)
        {
            _effectStatus[targetEnum] = value;

            if (CompleteEffects())
            {
                SetBGEventEnable(true);
            }
        }
        
        /////////////////////////////////////////// Override ///////////////////////////////////////////
        
        protected override void SetNavigation()
        {
            nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CLASS_MATCH);

            // 縦持ち解像度が替わっても互換性を維持するためにスケール調整
            float scale = 1.0f / UniSWFUtils.fluidScale;
            nav.scaleY = scale;
            nav.scaleX = scale;

            // Inserted at numChildren - 1 of header, so the bar sits just below the
            // header's top child. It is then centred horizontally on its own width.
            header.addChildAt(nav, header.numChildren - 1);
            // Uses the width after scaling, so the bar is centred on the header's x origin at its
            // displayed size.
            nav.x = nav.width / 2 * -1;
        }

        /// <summary>
        /// Shared tail of the win path: the master reward alert, then the promotional-match logo
        /// shown for two seconds, then the stock reward alert. With no stock reward, it enables
        /// taps and waits for one, so the sequence still pauses here.
        /// </summary>
        private IEnumerator CommonEffect()
        {
            return Routine2.Serial(
                PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasMasterReward ? ShowMasterRewardAlert() : Routine2.Empty()
                ,
                PvPs.PvP.Instance.ClassMatchRegistProxy.IsPromotionalMatchStart ? Routine2.Serial(ShowPromotionalMatchStart(), Routine2.Wait(2), HidePromotionalMatchStartEffect()) : Routine2.Empty()
                ,
                PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward ? ShowStockRewardAlert() : Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        SetBGEventEnable(true);
                    }),
                    WaitTap()
                )
            );
        }

        /// <summary>
        /// The three alert helpers differ only in the reward list they pass to
        /// MainBattleBridge.ShowClassMatchReward.
        /// </summary>
        private IEnumerator ShowClassUpRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassUpRewards);
        }

        private IEnumerator ShowMasterRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.MasterRewards);
        }

        private IEnumerator ShowStockRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvPs.PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }
        
        private IEnumerator ShowClassMatchView(Battles.Models.ClassMatch.ClassMatchRegistDTO classup)
        {
            // Taps are enabled only after the plate and experience animations have finished.
            return Routine2.Serial(
                ShowClassInfoMediator(classup),
                Routine2.Func(() =>
                {
                    // UIの復帰でインターバルが入るためタップ感度を上げる
                    this.SetBGEventEnable(true);
                }));
        }

        /// <summary>
        /// Runs via Routine2.Func after the point breakdown has been shown, so the DTO is built
        /// from the proxy at that point. The mediator starts hidden and is only revealed by the
        /// OnStart of the tween in ShowClassInfoMediator.
        /// </summary>
        private void BuildExpAndClassUp()
        {
            _classInfoMediator = new Mediator.ClassInfoMediator(new ClassInfoMediatorDTO(PvP.Instance.ClassMatchRegistProxy));
            _classInfoMediator.visible = false;    // StartEffectでアニメーションするまで消しておく
            // The listener removes itself on its first call so centring happens only once, and the
            // view is then moved 50 units up.
            _classInfoMediator.addEventListener(CEvent.ADDED_TO_STAGE, (e) => {
                _classInfoMediator.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                this.LayoutContentCenter(_classInfoMediator);
                _classInfoMediator.y -= 50;
            });
            this.addChild(_classInfoMediator);
        }
        
        // Effect判定
        private bool CompleteEffects()
        {
            // Returns true only when no flag is false; with the three fixed keys this means every
            // container has finished.
            return !_effectStatus.Any(x => !x.Value);
        }

        // Effect制御遷移
        private IEnumerator ShowClassInfoMediator(Battles.Models.ClassMatch.ClassMatchRegistDTO classup)
        {
            // Lazy is needed because _classInfoMediator is still null when Show builds the chain;
            // BuildExpAndClassUp assigns it only when its step runs.
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    // モーダルが開くようなアニメーション
                    Utils.Tween.Create(0.0f, _contentScale, 0.4f, 0.0f, Easing.easeOutBack)
                        .OnStart(() =>
                        {
                            _classInfoMediator.visible = true;
                        })
                        .OnUpdate((v) =>
                        {
                            _classInfoMediator.scaleX = _classInfoMediator.scaleY = v;
                        })
                        .ToRoutine(),
                    _classInfoMediator.StartEffect(),
                    PvP.Instance.ClassMatchRegistProxy.IsClassUp ? CheckTutorialFlags() : Routine2.Empty()
                );
            });
        }
        
        private IEnumerator CheckTutorialFlags()
        {
            return Routine2.Func(() =>
            {
                MainBattleBridge.CheckTutorialFlags(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchRegistAfter.ClassID);
            });
        }

        private IEnumerator ClassMatchResult()
        {
            return Routine2.Serial(
                Routine2.Func(BuildClassMatchResult),
                ShowClassMatchResult()
            );
        }
        
        /// <summary>
        /// Taps are off while the detail view is built and its bonus containers animate, then
        /// forced back on, which covers the case where a zero first-loss offset leaves a flag
        /// unset.
        /// </summary>
        private IEnumerator ShowClassMatchPoint()
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    SetBGEventEnable(false);
                    BuildClassMatchResult();
                }),
                ShowClassMatchResult(),
                Routine2.Func(
                    () => {SetBGEventEnable(true);}
                    )
            );
        }
        
        private IEnumerator ShowClassMatchMaster(Battles.Models.ClassMatch.ClassMatchRegistDTO classup)
        {
            // Builds and adds the plate as soon as this method is called, not when its step in the
            // sequence is reached.
            BuildClassMatchMaster();
            return _classMatchMasterView.Show(classup);
        }
        
        private void BuildClassMatchMaster()
        {
            _classMatchMasterView = new Main.Views.ClassMatchMasterPlateView();
            _classMatchMasterView.addEventListener(CEvent.ADDED_TO_STAGE, (e) => {
                _classMatchMasterView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                this.LayoutContentCenter(_classMatchMasterView);
                // Centred and then lifted 100 units, twice the mediator's offset.
                _classMatchMasterView.y -= 100;
            });
            this.addChild(_classMatchMasterView);
        }
        
        private void BuildClassMatchResult()
        {
            _classMatchDetailView = _bonusResultStageEffect.BuildResult(this.Result);
            _classMatchDetailView.addEventListener(CEvent.ADDED_TO_STAGE, (e) => {
                _classMatchDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // Example: on a 1080x1920 screen the target is (540, 940) in global coordinates,
                // which globalToLocal converts into this view's space.
                Vector2 centerPos = new Vector2(Screen.width / 2, Screen.height / 2 - 20);
                centerPos = this.globalToLocal(centerPos);
                _classMatchDetailView.x = centerPos.x;
                _classMatchDetailView.y = centerPos.y;
            });
            this.addChild(_classMatchDetailView);
        }
        
        private IEnumerator ShowClassMatchResult()
        {
            // Lazy defers the proxy reads in the container helpers until the breakdown is actually
            // shown.
            return Routine2.Lazy(() =>
            {
                return  Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        SetBGEventEnable(false);
                    }),
                    _bonusResultStageEffect.ShowResult(PvPType.CLASS_MATCH),
                    Routine2.Parallel(
                        ShowWinContainer(_bonusResultStageEffect),
                        Result == BattleResult.WIN ? Routine2.Then(0.2f, ShowContinuousWinContainer(_bonusResultStageEffect)) : Routine2.Then(0.2f, ShowFirstLoseContainer(_bonusResultStageEffect)),
                        Routine2.Then(0.6f, ShowTotalBonusContainer(_bonusResultStageEffect))
                    )
                );
            });
        }
        
        private IEnumerator ShowPromotionalMatchStart()
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    this.BuildPromotionalMatchStartStageEffect();
                }),
                Routine2.Lazy(() =>
                {
                    // Lazy because the logo field is only assigned by the Func step just before
                    // it.
                    return ShowPromotionalMatchStartEffect();
                })
            );
        }
        
        private void BuildPromotionalMatchStartStageEffect()
        {
            _promotionalMatchStartLogoEffect = new PromotionalMatchStartLogoEffect(this.AssetAsMovieClip);
            this.LayoutContentCenter(_promotionalMatchStartLogoEffect);
            // Multiplies whatever scale the logo has after centring, so it ends up 1.2 times
            // larger.
            _promotionalMatchStartLogoEffect.scaleX *= 1.2f;
            _promotionalMatchStartLogoEffect.scaleY *= 1.2f;
            this.addChild(_promotionalMatchStartLogoEffect);
        }

        private void RemovePromotionalMatchStartStageEffect()
        {
            // The null guard turns a repeated call into a no-op.
            if (null != _promotionalMatchStartLogoEffect)
            {
                this.removeChild(_promotionalMatchStartLogoEffect);
                _promotionalMatchStartLogoEffect = null;
            }
        }
        
        private IEnumerator ShowPromotionalMatchStartEffect()
        {
            return _promotionalMatchStartLogoEffect.StartEffect();
        }
        
        private IEnumerator HidePromotionalMatchStartEffect()
        {
            return Routine2.Lazy(() =>
            {
                // Must stay inside Lazy: the method group _promotionalMatchStartLogoEffect.Dispose
                // binds to the instance at evaluation time, and the field is still null when the
                // sequence is built.
                return Routine2.Serial(
                    _promotionalMatchStartLogoEffect.Hideffect(),
                    Routine2.Func(_promotionalMatchStartLogoEffect.Dispose),
                    Routine2.Func(RemovePromotionalMatchStartStageEffect)
                );
            });
        }
        
        private IEnumerator HideClassMatchPoint()
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    SetBGEventEnable(true);
                }),
                Routine2.Lazy(() => {
                    return
                        Utils.Tween.Create(this.CLASSMATCH_VIEW_MAX_SCALE, 0.0f, 0.2f, 0.0f, Easing.easeInExpo)
                            .OnUpdate((v) => {
                                _classMatchDetailView.scaleX = _classMatchDetailView.scaleY = v;
                            })
                            .OnComplete(() => {
                                UniSWFUtils.RemoveFromDisplayList(_classMatchDetailView);
                            })
                            .ToRoutine();
                })
            );
        }
        
        private IEnumerator HideClassMatchMediator()
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    // Taps stay off during this shrink; nothing in this method switches them back
                    // on.
                    SetBGEventEnable(false);
                }),
                Routine2.Lazy(() => {
                    return
                        Utils.Tween.Create(this.CLASSMATCH_VIEW_MAX_SCALE, 0.0f, 0.2f, 0.0f, Easing.easeInExpo)
                            .OnUpdate((v) => {
                                _classInfoMediator.scaleX = _classInfoMediator.scaleY = v;
                            })
                            .OnComplete(() => {
                                UniSWFUtils.RemoveFromDisplayList(_classInfoMediator);
                            })
                            .ToRoutine();
                })
            );
        }
        
        private IEnumerator HideClassMatchMasterView()
        {
            // Starts from 1.0 rather than CLASSMATCH_VIEW_MAX_SCALE, then removes the plate from
            // the display list once the tween completes.
            return                                        Utils.Tween.Create(1.0f, 0.0f, 0.2f, 0.0f, Easing.easeInExpo)
                .OnUpdate((v) => {
                    _classMatchMasterView.scaleX = _classMatchMasterView.scaleY = v;
                })
                .OnComplete(() => {
                    UniSWFUtils.RemoveFromDisplayList(_classMatchMasterView);
                })
                .ToRoutine();
        }
    }
}
