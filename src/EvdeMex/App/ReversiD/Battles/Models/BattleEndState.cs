/*
 * Runs the end-of-battle phase of the battle state machine. On Start it settles the battle result,
 * records a recovery snapshot and picks one ending routine by game mode: PvP, quest or how-to,
 * first play, or a plain return to the main scene. The ending routines are chains of Routine2
 * serial, parallel and lazy steps. They clear the battle UI, show the result and clear views, and
 * call the progress and register APIs, whose callbacks fill in rewards and the pending campaign,
 * tower and message tasks. After a tap on the clear view they retry, move to the next wave or an
 * extra battle, or go back to main. Flags, views and pending tasks are shared between tap
 * handlers, API callbacks and later lazy steps, and Dispose resets them on the way out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Services;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.Stages;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Campaign;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// Battle state entered once a wave or battle has finished; it owns everything shown between
    /// the last move and leaving or restarting the battle.
    /// </summary>
    public class BattleEndState : BattleState, IBattleState
    {
        /// <summary>
        /// Set to true only by a tap on btn_retry; lazy steps after WaitTapClearView read it to
        /// choose between RetryProcess and registering the result.
        /// </summary>
        private bool IsRetry = false;
        /// <summary>
        /// WaitTapClearView loops while this is true; the tap handler and the back hard key clear
        /// it to let the ending continue.
        /// </summary>
        private bool IsWaiting = false;
        /// <summary>
        /// Set by the third PvP register callback and by the campaign reward callback; once true,
        /// ApplyHelperAsFriend skips the friend prompt.
        /// </summary>
        private bool IsFriendSkip = false;

        /// <summary>
        /// Win or lose banner created by AddResultView and destroyed by RemoveResultView; null
        /// while none is shown.
        /// </summary>
        private BattleResultView resultView = null;

        /// <summary>
        /// Routine started by Start; API failure and penalty paths call Stop on it so its remaining
        /// steps do not run after the state has turned back to main.
        /// </summary>
        private Routine2 EndingTask;

        /// <summary>
        /// Follow-up tasks filled in by register API callbacks and run later through Routine2.Lazy,
        /// so they are read only after the callback has had a chance to set them; null means there
        /// is nothing to run.
        /// </summary>
        private IEnumerator PvPCampaignTask;
        private IEnumerator CampaignTask;
        private IEnumerator ParticularTask;
        private IEnumerator GrandBattleTask;

        /// <summary>
        /// Optional static hook run at the end of ShowClearView with the global position of the
        /// first-time reward label, but only for a BattleClearView; Dispose sets it back to null.
        /// </summary>
        public static Func<Vector2, IEnumerator> ExtraEndingTask { get; set; }
        /// <summary>
        /// Real time at which the first-play boss voice started; WaitToSpeak measures elapsed time
        /// from it.
        /// </summary>
        private float playStartTime;
        
        public BattleEndState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo) { }

        /// <summary>
        /// Empty override, so a disconnect reported while this state is current triggers nothing
        /// here.
        /// </summary>
        internal override void Disconnect(string message = null)
        {
        }

        public override void Start()
        {
            // An invalid battle skips the whole ending: the error dialog sends a failed battle
            // start to the title and any other error back to main.
            if (BattleErrorRegistory.IsInvalidBattle)
            {
                // リカバリリトライ
                if (ApplicationSettings.IsGameModeQuest)  _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NOUSE_HISTORY, true, true);

                MainBattleBridge.HideLoading();
                MainBattleBridge.CreateCommonDialog(BattleErrorRegistory.ErrorMessage, (_, __) =>
                {
                    if (BattleErrorRegistory.IsBattleStartFailed)
                    {
                        BackToTitle();
                        return;
                    }
                    BackToMain();
                });
                return;
            }

            // Corners are counted from the final board before the result is settled, so the KPI
            // sent later includes them.
            var kpi = _gameMaster.BattleKPI;
            if (kpi != null) kpi.CountAquiredCorners(_gameMaster.Board, _gameMaster.PlayersRegion);

            // A result still at NONE is decided here, passing whether the current wave is the last
            // wave of the environment.
            if (_gameMaster.Battle.Result == BattleResult.NONE)
            {
                _gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID));
            }

            // The END snapshot is written only for a decided result and only on a live ending, so
            // resuming from a snapshot does not rewrite it.
            if (_gameMaster.Battle.Result != BattleResult.NONE && _gameMaster.Battle.Result != BattleResult.NOGAME && !IsRecovering)
            {
                 _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
            }

            // PvP battle records are sent here with the game result; non-PvP records are sent
            // later in CallProgress together with the try count.
            if (_gameMaster.BattleRecords != null && _gameMaster.BattleRecords.IsPvP())
            {
                _gameMaster.BattleRecords.SetGameResult(_gameMaster);
                MainBattleBridge.SendBattleRecords(_gameMaster.BattleRecords);
            }

            PieceInteractionProxy.Instance.EndGameState();

            CharaDetailPresentation.Hide();
            BattleWarmup.ClearPoolByWaveId_forCharaAndParticles(_gameMaster.Battle.WaveID);

            // The HP drain for a fully occupied board plays only on a live ending, not when
            // resuming from a snapshot.
            if (!IsRecovering) ExtraHPAnimation();

            // Mode checks run in order: PvP first, then quest or how-to, then first play; any
            // other mode just returns to main without a routine chain.
            EndingTask = (ApplicationSettings.IsGameModePvP ? PvPEndTask() :
                         (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle) ? QuestEndTask() :
                         (ApplicationSettings.IsGameModeFirstPlay) ? FirstPlayEndTask() : Routine2.Func(BackToMain));

            // The chain runs as a coroutine, so Start returns before any ending step has run.
            UnityUtils.StartCoroutine(EndingTask);
        }

        /// <summary>
        /// When one color owns the whole board, the side that owns no cells has its HP bar drained
        /// to zero. Example: the player is BLACK and the board is all BLACK, so EnemyUI's bar is
        /// drained.
        /// </summary>
        private void ExtraHPAnimation()
        {
            if (_gameMaster == null) return;
            if (_gameMaster.Board == null) return;

            IBattleUI ui = null;
            if (_gameMaster.Board.CompleteOccupation(Region.BLACK))
            {
                ui = _gameMaster.PlayersRegion == Region.BLACK ? EnemyUI.Instance : PlayerUI.Instance;
            }
            else if (_gameMaster.Board.CompleteOccupation(Region.WHITE))
            {
                ui = _gameMaster.PlayersRegion == Region.WHITE ? EnemyUI.Instance : PlayerUI.Instance;
            }

            if (ui != null) UnityUtils.StartCoroutine(ui.Hpbar.TransitionToZero());
        }

        private Routine2 QuestEndTask()
        {
            // Giving up skips every result view and boss line: it only calls the APIs, disposes
            // the NPC chat and returns to main.
            if (_gameMaster.Battle.Result == BattleResult.GIVEUP)
            {
                return Routine2.Serial(
                    CallAPI(),
                    Routine2.Func(NPCChatProxy.Instance.Dispose),
                    Routine2.Func(BackToMain));
            }

            // On a win that is not a clear, the next wave starts through BackToBattle after the
            // APIs. A loss shows the clear view via PvERegisterTask, which registers the result.
            // On a clear, the extra-battle check is lazy because HasExtraBattle is only set by the
            // CallProgress callback that runs just before it.
            return Routine2.Serial(
                CleanBattleUI(),
                Routine2.Parallel(
                    AddResultView(),
                    BossAnimation(),
                    (_gameMaster.Battle.IsLose || _gameMaster.Battle.IsClear) ? ChatPresentation.Instance.ShowNPCChat(_gameMaster) : Routine2.Empty()),
                BossSerif(),
                Routine2.Func(NPCChatProxy.Instance.Dispose),
                Routine2.Func(() => { BattleKPI.AddBattleKPI(_gameMaster.Battle.WaveID, _gameMaster.Battle.TryCount, _gameMaster.BattleKPI); }),
                _gameMaster.Battle.IsWin ? Routine2.Serial(
                    Routine2.Func(() => { RemoveResultView(); ApplicationUtils.ShowIndicator(); }),
                    CallAPI(),
                    Routine2.Func(()=> _gameMaster.Battle.NextBattle()),
                    BackToBattle()) :
                    _gameMaster.Battle.IsLose ? Routine2.Serial(
                        IsRecovering ? BattleAudioBank.LoadBasicBank() : Routine2.Empty(),
                        PrepareClearView(),
                        CallProgress(),
                        PvERegisterTask()) :
                    _gameMaster.Battle.IsClear ? Routine2.Serial(
                        IsRecovering ? BattleAudioBank.LoadBasicBank() : Routine2.Empty(),
                        PrepareClearView(),
                        CallProgress(),
                        Routine2.Lazy(() => BattleEnvironment.Instance.ExtraBattle.HasExtraBattle ?
                            ExtraBattleTask() : Routine2.Serial(CallRegist(), PvERegisterTask()))
                    ) : Routine2.Empty()
                );
        }

        /// <summary>
        /// Loads the end-screen bundles, preloads reward art on a clear, shows the clear view and
        /// waits for a tap. The lazy last step then sees IsRetry as the tap left it. Registration
        /// runs here on a loss or when retry is disabled, before the achievement, campaign and
        /// friend steps of QuestEndProcess.
        /// </summary>
        private Routine2 PvERegisterTask()
        {
            return Routine2.Serial(
                BattleWarmup.InitializeSwfBundles_BattleEnd(_gameMaster.Battle.IsLose, BattleEnvironment.Instance.IsRetryEnable),
                _gameMaster.Battle.IsClear ? PreloadRewardCharas() : Routine2.Empty(),

                ShowClearView(),
                WaitTapClearView(),

                Routine2.Lazy(() => IsRetry ? RetryProcess() : Routine2.Serial(
                        (_gameMaster.Battle.IsLose || !BattleEnvironment.Instance.IsRetryEnable) ? CallRegist() : Routine2.Empty(),
                        QuestEndProcess()
                    )
                )
            );
        }
    
        /// <summary>
        /// Shows the extra-battle wave display and an accept or decline alert; the remaining flow
        /// is driven from the alert callback, not from this coroutine.
        /// </summary>
        private IEnumerator ExtraBattleTask()
        {
            UniSWFUtils.StartInteraction();

            // The object pool may have been destroyed by an earlier clear view, so it is rebuilt
            // in its own coroutine and polled every frame until ready.
            if (!BattleObjectPool.IsInitialized)
            {
                UnityUtils.StartCoroutine(BattleObjectPool.Initialize(BattleEnvironment.Instance.Waves, !ApplicationSettings.IsGameModePvP));
                while (!BattleObjectPool.IsInitialized) yield return null;
            }

            var waveDisp = new WaveDisplay(WaveDisplayType.EXTRA_BATTLE,
                () => AudioManager.PlayAudioEvent(BattleEnvironment.Instance.ExtraBattle.SE));
                
            while (waveDisp.IsPlaying) yield return null;

            var extraBattle = BattleEnvironment.Instance.ExtraBattle;

            // The callback's sender tells through IsSelectPositive which of the two buttons was
            // chosen.
            var alert = MainBattleBridge.ImageLinkAlert("隠しバトル出現！", extraBattle.HTMLText, 
                extraBattle.BannerURL,

                "dummyText",
                
                "挑戦", "やめる", (sender, index) => {
                    UniSWFUtils.StopInteraction();

                    // With no enemy deck beyond the current waves, declining and accepting lead to
                    // the same path. Example: Waves is 3 and EnemysDecks.Count is 3, so
                    // isExtraBattleZero is true and the normal register-and-clear-view path runs.
                    int extraBattleNum = DeckRegistry.Instance.EnemysDecks.Count;
                    var env = BattleEnvironment.Instance;
                    bool isExtraBattleZero = false;

                    if (env.Waves >= extraBattleNum) isExtraBattleZero = true;
                    else if (!sender.IsSelectPositive) isExtraBattleZero = true;

                    if (isExtraBattleZero)
                    {
                        UnityUtils.StartCoroutine(Routine2.Serial(CallRegist(), PvERegisterTask()));
                    }
                    else
                    {
                        // Before leaving for the battle, a START_QUEST snapshot with
                        // NEXT_BATTLE_RECOVERING is recorded, so a restart resumes into the extra
                        // battle.
                        env.StartExtraBattle();
                        _snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.NEXT_BATTLE_RECOVERING, true, false);

                        _gameMaster.Battle.StartExtraBattle();
                        if(!IsRecovering) ((EnemyUI)EnemyUI.Instance).StageName = BattleEnvironment.Instance.StageNameText(_gameMaster.Battle.WaveID); 
                        UnityUtils.StartCoroutine(BackToBattle());
                    }
                });

            alert.ShowAt(UniSWFUtils.StageRef, "sfx_sys005");

            for(var frm = 0; frm < 10; frm ++) yield return null;

            // This coroutine ends here whatever the player picks; QuestEndTask's chain finishes
            // while the alert is still open, and the callback starts its own coroutines.
            waveDisp.Destroy();
        }

        private Routine2 FirstPlayEndTask()
        {
            // Plays the result and boss lines, fades to white over 0.7 seconds, logs the
            // intro-battle end, tears down the battle world behind the overlay, then fades out
            // while the opening end presentation plays, and finally returns to main.
            return Routine2.Serial(
                CleanBattleUI(),
                Routine2.Parallel(
                    AddResultView(),
                    BossAnimation()),
                BossSerif(),
                Routine2.Func(() =>
                    MainBattleBridge.FadeInWhiteOverlay(0.7f)),
                Routine2.Wait(0.7f),
                MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_BATTLE_END),
                Routine2.Func(() =>
                {
                    // All battle objects, pools, atlases, the world and both UI panels are removed
                    // while the screen is covered, so none of it is seen disappearing.
                    NPCChatProxy.Instance.Dispose();
                    PieceAtlas.DestroyAtlases();
                    BattleObjectPool.Destroy();
                    BattleWarmup.ClearPool();
                    WorldScene.DestroyWorld();
                    UniSWFUtils.RemoveFromDisplayList(PlayerUI.Instance as DisplayObject);
                    UniSWFUtils.RemoveFromDisplayList(EnemyUI.Instance as DisplayObject);
                    AudioUtils.StopSE();
                }),
                Routine2.Parallel(
                    Routine2.Func(() =>
                        MainBattleBridge.FadeOutWhiteOverlay(0.7f)),
                    Routine2.Lazy(FirstPlayUIPresentation.OpeningBattleEnd)),
                Routine2.Func(BackToMain));
        }

        private Routine2 PvPEndTask()
        {
            // Resuming from a snapshot skips the result banner and the API calls: it reloads audio
            // and bundles and shows the clear view at once. The campaign task falls back to
            // BattleTransition's copy because this state's field is not filled without a register
            // call.
            return IsRecovering ? Routine2.Serial(
                BattleAudioBank.LoadBasicBank(),
                BattleWarmup.InitializeSwfBundles_PvPEnd(),
                ShowClearView(),
                Routine2.Func(() =>
                {
                    BattleTransition.Instance.ResetStatus();
                    BattleSnapShoot.DeletePvPSnapShoot();

                    // For a no-game result the battle number is stored through
                    // NoGameDisplayRecord; the friend step below is also skipped for NOGAME.
                    if (_gameMaster.Battle.Result == BattleResult.NOGAME)
                        NoGameDisplayRecord.SaveLastNoGameNo(_gameMaster.Battle.BattleNO);
                }),
                WaitTapClearView(),
                Routine2.Lazy(() => PvPCampaignTask ?? BattleTransition.Instance.PvPCampaingTask),
                _gameMaster.Battle.Result != BattleResult.NOGAME ? ApplyHelperAsFriend() : Routine2.Empty(),
                CleanBattleParticles(),
                Routine2.Func(() =>
                {
                    // Snapshot mode is set back to RECORD before leaving, so the next battle
                    // records normally.
                    _snapshoot.Mode = SnapShootMode.RECORD;
                    
                    ChatPresentation.Instance.Destroy();

                    ApplicationSettings.GameMode = GameMode.PVP;
                    BackToMain();
                })) :
                Routine2.Serial(
                Routine2.Func(PvP.Instance.StopPvPStatusCheck),
                CleanBattleUI(),
                Routine2.Parallel(
                    AddResultView(),
                    BossAnimation(),
                    GracePeriodForChatPresentation(),
                    ChatPresentation.Instance.ShowNPCChat(_gameMaster)),
                CallAPI(),
                PrepareClearView(), // RemoveResultViewを含んでいる
                BattleWarmup.InitializeSwfBundles_PvPEnd(),
                Routine2.Func(() => ChatPresentation.Instance.Destroy()),
                ShowClearView(),
                WaitTapClearView(),
                Routine2.Lazy(() => PvPCampaignTask),
                ApplyHelperAsFriend(),
                CleanBattleParticles(),
                Routine2.Func(() =>
                {
                    NPCChatProxy.Instance.Dispose();
                    PvP.Instance.Destroy();
                    ApplicationSettings.GameMode = GameMode.PVP;
                    ChatPresentation.Instance.Destroy();
                    BackToMain();
                }));
        }

        /// <summary>
        /// Collects distinct asset ids of the reward cards and preloads each twice, once in the
        /// "Main" or "512" variant depending on tablet and once as "Piece". Example: cards with ids
        /// A, A, B preload [A, B].
        /// </summary>
        private IEnumerator PreloadRewardCharas()
        {
            var assetIds = RewardRegistry.Instance.RewardCards.Select(card => card.AssetId).Distinct().ToList();
            yield return AssetBundleUtils.PreloadCharas(assetIds, UnityUtils.IsTablet ? "Main" : "512", true);
            yield return AssetBundleUtils.PreloadCharas(assetIds, "Piece", true);
        }

        /// <summary>
        /// Runs next to the PvP result banner: after 3 seconds it hides the stamp view and destroys
        /// the touch mediator so the chat input stops taking taps.
        /// </summary>
        private IEnumerator GracePeriodForChatPresentation()
        {
            return Routine2.Serial(
                Routine2.Wait(3),
                Routine2.Lazy(ChatPresentation.Instance.HideStampView),
                Routine2.Func(TouchEventMediator.Instance.Destroy));
        }

        /// <summary>
        /// The achievement task is read when this routine is built, which happens before CallRegist
        /// in the same serial runs. The campaign, tower and message tasks are read lazily, after
        /// the register callback may have set them.
        /// </summary>
        private IEnumerator QuestEndProcess()
        {
            var env = BattleEnvironment.Instance;

            return Routine2.Serial(
                // Arcievement
                MainBattleBridge.ArcievementTask ?? Routine2.Empty(),
                Routine2.Lazy(() => CampaignTask ?? Routine2.Empty()),
                Routine2.Lazy(() => ParticularTask ?? Routine2.Empty()),
                Routine2.Lazy(() => GrandBattleTask ?? Routine2.Empty()),
                ApplyHelperAsFriend(),
                CleanBattleParticles(),
                (!env.IsTowerEvent && _gameMaster.Battle.IsClear && env.ClearRestruction <= 1) ? Routine2.Func(
                    () =>
                    {
                        MainBattleBridge.CallResetBattleJustBefore();
                        MainBattleBridge.SetBattleToMain(Content.VS_CPU_TOP);
                    }) : Routine2.Empty(),
                Routine2.Func(BackToMain)
            );
        }

        /// <summary>
        /// Only starts the continue flow; whether the battle actually restarts is decided in the
        /// callbacks of ConsumeStarDust.
        /// </summary>
        private IEnumerator RetryProcess()
        {
            return Routine2.Func(() =>
            {
                // 敵側のHPをもとに戻す
                _gameMaster.OpponentsDeck.ResetExpandedHP();

                ConsumeStarDust();
            });
        }

        /// <summary>
        /// Restores the system sleep timeout when this state is left.
        /// </summary>
        public override void TearDown()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Does nothing when resuming from a snapshot; otherwise it removes status icons,
        /// protections, auras, charges, curses and board particles, then yields one frame.
        /// </summary>
        private IEnumerator CleanBattleUI()
        {
            if (IsRecovering) yield break;

            SkillDisplayPresentation.Destroy();

            PlayerUI.Instance.Icon_status.Clear();
            PlayerUI.Instance.ClearProtection();
            EnemyUI.Instance.Icon_status.Clear();
            EnemyUI.Instance.RemoveBackStagePieceAll();
            EnemyUI.Instance.ClearProtection();
            AuraDisplay.DestroyAll();
            ConfusionDisplay.DestroyAll();

            ChargePresentation.ClearChargeEffect();
            CursePresentation.ClearAll();

            ParticleManager.Instance.DestroyActiveBoardParticleAll(); // LoseのBTM_Aura対策
            yield return null;
        }

        private IEnumerator CleanBattleParticles()
        {
            AssetBundleUtils.UnloadBattleParticle();
            yield return null;
        }

        /// <summary>
        /// Skipped on resume and in PvP. The serif list depends on how-to mode, a running extra
        /// battle, or the normal case, and an empty list ends the step with no balloon.
        /// </summary>
        protected override IEnumerator BossSerif()
        {
            if (IsRecovering) return Routine2.Empty();

            if (ApplicationSettings.IsGameModePvP) return Routine2.Empty();

            var result = _gameMaster.Battle.Result;
            var bossSerif = BattleEnvironment.Instance.BossSerif;
            var serifs = ApplicationSettings.IsGameModeHowToBattle ? bossSerif.GetHowToBattleSerifAfter(result) :
                         BattleEnvironment.Instance.IsProgressExtraBattle ? bossSerif.GetSerifExtraAfter(result) : 
                         bossSerif.GetSerifAfter(result);

            if (serifs.Length == 0) return Routine2.Empty();

            // The balloon is created when the routine is built, which in the quest and first-play
            // chains is during Start, so it stays hidden until its step runs after 0.5 seconds.
            var balloon = EnemyBalloon.Create();
            balloon.visible = false;

            // Each serif splits its text on newlines and adds the lines while running its boss
            // action, then waits for a tap; serifs play one after another. In first play,
            // WaitToSpeak(6) holds until 6 seconds after the voice began. Example: lines done
            // after 4 seconds wait about 2 more.
            return Routine2.Serial(
                Routine2.Wait(0.5f),
                Routine2.Func(() =>
                {
                    RemoveResultView();
                    balloon.visible = true;
                    UniSWFUtils.StartInteraction();

                    if (ApplicationSettings.IsGameModeFirstPlay)
                    {
                        AudioManager.PlayAudioEvent("sfx_btl1001");
                        playStartTime = Time.realtimeSinceStartup;
                    }
                }),
                Routine2.Serial(serifs.Select(serif => Routine2.Parallel(
                    balloon.AddBalloon(new List<string>(serif.Value.Split('\n'))),
                    Routine2.Lazy(() => BossAction.DoExec(serif.Action)),
                    balloon.ShowNext(),
                    balloon.WaitTap())).Cast<IEnumerator>()),
                Routine2.Func(UniSWFUtils.StopInteraction),
                balloon.Dispose(),
                ApplicationSettings.IsGameModeFirstPlay ? WaitToSpeak(6) : Routine2.Empty()
             );
            
        }

        /// <summary>
        /// Polls real time each frame until waitTime seconds have passed since playStartTime; if
        /// that much time has already passed, it ends at once.
        /// </summary>
        private IEnumerator WaitToSpeak(float waitTime)
        {
            while (waitTime > (Time.realtimeSinceStartup - playStartTime)) yield return null;
        }

        /// <summary>
        /// The boss card is looked up when the routine is built, not when it runs.
        /// </summary>
        private IEnumerator BossAnimation()
        {
            var boss = GetBossCard();

            // Clear gives "lostAsEnemy"; a win gives "lostAsEnemy" on the last wave and no voice
            // otherwise; any other result, such as a loss or give-up, gives "wonAsEnemy".
            var voiceType = _gameMaster.Battle.IsClear ? "lostAsEnemy" :
                _gameMaster.Battle.IsWin ? (BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID) ? "lostAsEnemy" : string.Empty) :
                "wonAsEnemy";

            // No voice is played in first play; a PvP win also runs the boss DIE action in
            // parallel with the voice.
            return Routine2.Parallel(
                ApplicationSettings.IsGameModeFirstPlay ? Routine2.Empty() : voiceType == string.Empty ? Routine2.Empty() : Routine2.Func(() =>
                {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, voiceType);
                }),
                _gameMaster.Battle.IsWin && ApplicationSettings.IsGameModePvP ? BossAction.DoExec(BattleUIAction.DIE) : Routine2.Empty()
                );
        }

        /// <summary>
        /// Lazy, so the banner is built when the step runs and replaces any earlier one.
        /// </summary>
        private IEnumerator AddResultView()
        {
            return IsRecovering ? Routine2.Empty() : Routine2.Lazy(() =>
            {
                RemoveResultView();
               if (_gameMaster.Battle.IsWinOrClear)
               {
                   // A win or clear shows the result from the player's region with the player's
                   // backstage UI first.
                   resultView = BattleResultView.Create(_gameMaster.Battle.Result, _gameMaster.PlayersRegion, 
                       BackstagePresentation.PlayerBS.BattleUI, BackstagePresentation.EnemyBS.BattleUI);
                   AudioManager.PlayAudioEvent("jingle001");
               }
               else
               {
                   // A loss is shown as LOSE from the opponent's region with the two UIs swapped,
                   // and the BGM is stopped.
                   resultView = BattleResultView.Create(BattleResult.LOSE, _gameMaster.OpponentsRegion,
                       BackstagePresentation.EnemyBS.BattleUI, BackstagePresentation.PlayerBS.BattleUI);
                   AudioUtils.StopBGM();
                   AudioManager.PlayAudioEvent("sfx_me002");
                   BackstagePresentation.PlayerBS.BattleUI.HideAuraDisplayAll();
               }
                return resultView.Show;
            });
        }

        /// <summary>
        /// Progress runs before registration, so rewards and the extra-battle setting are stored
        /// before the register call.
        /// </summary>
        private IEnumerator CallAPI()
        {
            return Routine2.Serial(
                CallProgress(),
                CallRegist()
            );
        }


        private IEnumerator CallProgress()
        {
            // The native indicator appears only after one second, running alongside the API call.
            return Routine2.Parallel(UnityUtils.DelayedAction(1.0f, NativeIndicatorUtils.Appear),
                Routine2.Func(() =>
                {
                    if (_gameMaster.BattleRecords != null && !_gameMaster.BattleRecords.IsPvP())
                    {
                        _gameMaster.BattleRecords.SetTryCount(_gameMaster.Battle.TryCount);
                        _gameMaster.BattleRecords.SetGameResult(_gameMaster);
                        MainBattleBridge.SendBattleRecords(_gameMaster.BattleRecords);
                    }
                }),
                Routine2.Serial(
                    Routine2.Lazy(() => MainBattleBridge.CallBattleProgressAPI(BattleEnvironment.Instance, _gameMaster.Battle, 
                                                      _gameMaster.PlayersDeck, _gameMaster.ReversalCountModel, new BattleKPIDTO(_gameMaster.BattleKPI),
                       
                       (rewards, rewardCards, extraBattle) =>
                       {
                           RewardRegistry.Instance.SetRewards(rewards, rewardCards);
                           BattleEnvironment.Instance.SetExtraBattle(extraBattle);

                           // After a give-up no resume is needed. After a wave win, the snapshot
                           // points at the next quest start, so a restart goes straight into the
                           // next wave.
                           if (_gameMaster.Battle.Result == BattleResult.GIVEUP)
                           {
                               _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);
                           }
                           else if (_gameMaster.Battle.Result == BattleResult.WIN)
                           {
                               _snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.NEXT_BATTLE_RECOVERING, true, false);
                           }

                       }, () =>
                       {
                           // On failure the whole ending chain is stopped before returning to
                           // main, so no later step runs.
                           if (EndingTask != null) EndingTask.Stop();
                           BackToMain();
                       })),
                    Routine2.Func(NativeIndicatorUtils.Disappear)
                ));

        }

        private IEnumerator CallRegist()
        {
            // PvP or quest registration is chosen when the step runs, using the same delayed
            // indicator as CallProgress.
            return Routine2.Parallel(UnityUtils.DelayedAction(1.0f, NativeIndicatorUtils.Appear),
                Routine2.Serial(
                    Routine2.Lazy(() => (ApplicationSettings.IsGameModePvP ? CallRegist_PvP() : CallRegist_Quest())),    
                    Routine2.Func(NativeIndicatorUtils.Disappear))
            );
        }   

        private IEnumerator CallRegist_PvP()
        {
            // Starts empty and is filled by the API callbacks; because it is the last step of the
            // serial, the dialogs or PvP Leave they add run after the API call returns.
            var finalTask = Routine2.Parallel();

            return Routine2.Serial(
                MainBattleBridge.CallPvPRegistAPI(
                    _gameMaster.Battle.BattleNO, _gameMaster.Battle.Result, false,
                    _gameMaster.PlayersDeck, _gameMaster.OpponentsDeck, _gameMaster.ReversalCountModel,
                    new BattleKPIDTO(_gameMaster.BattleKPI),
                    false, PvP.Instance.OpponentConnectionResult,
                    errMessage =>
                    {
                        // This specific error turns the result into NOGAME with no dialog; any
                        // other error queues a dialog that stops the ending and returns to main.
                        if (errMessage != null && errMessage == "errors.pvpbattle.alreadynogame")
                        {//中断試合から前回の試合の結果が「引き分け試合」に上書きをされました
                            _gameMaster.Battle.SetResult(BattleResult.NOGAME);
                        }
                        else
                        {
                            finalTask.Add(Routine2.Func(() =>
                            {
                                MainBattleBridge.CreateCommonDialog($"バトルの結果登録に失敗しました。\n\n{errMessage}", (_, __) =>
                                {
                                    EndingTask.Stop();
                                    BackToMain();
                                });
                            }));
                        }
                    },
                    (campaign, penalty, res, isfriend, resultModel) =>
                    {
                        // A non-null penalty stops the ending and shows a dialog whose button
                        // resets the transition status and returns to main.
                        if (penalty != null)
                        {
                            finalTask.Add(Routine2.Func(() =>
                            {
                                EndingTask.Stop();

                                MainBattleBridge.CreateCommonDialog("連線已經切斷。\n(請在通訊良好的地方進行遊玩)", (_, __) =>
                                {
                                    BattleTransition.Instance.ResetStatus();
                                    BackToMain();
                                });
                            }));
                        }
                        else
                        {
                            MainBattleBridge.ConvertAndRegisterRewardModel(resultModel);

                            var env = BattleEnvironment.Instance;
                            if (env.HasHelper)
                            {
                                // The helper's friend flag is only ever turned on here, never
                                // cleared.
                                env.PvEHelper.IsFriend |= isfriend;
                            }
                            PvPCampaignTask = campaign;

                            finalTask.Add(PvP.Instance.Leave());
                        }
                    },
                    () =>
                    {
                        IsFriendSkip = true;
                    }),
                finalTask
            );
        }

        private IEnumerator CallRegist_Quest()
        {
            var result = _gameMaster.Battle.Result;

            // Only CLEAR and LOSE are registered; any other result yields an empty routine.
            return (result == BattleResult.CLEAR || result == BattleResult.LOSE) ? MainBattleBridge.CallBattleRegistAPI(_gameMaster.Battle, new BattleKPIDTO(_gameMaster.BattleKPI), (resultModel) =>
            {
                MainBattleBridge.ConvertAndRegisterRewardModel(resultModel);
                // The gold (and the other currencies) the result gives, which the home's header
                // shows on return.
                Main.Models.UserManager.Instance.MergeDistRewards(resultModel.DistRewards, false);

                // Once registered, the snapshot is marked as needing no recovery, so a restart
                // does not resume this battle.
                _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);

                // The campaign routine is stored for QuestEndProcess; its second callback sets
                // IsFriendSkip, which makes ApplyHelperAsFriend skip the friend prompt.
                CampaignTask = CamaignReward.LilliaRewardTask(resultModel.Campaign, () =>
                {
                    IsFriendSkip = true;
                });

                if (resultModel.Tower != null && resultModel.Tower.HasReward)
                {
                    ParticularTask = MainBattleBridge.ShowTowerRewardDialog(resultModel.Tower.Reward);
                }

                if (resultModel.ResultMessageList != null && resultModel.ResultMessageList.Count > 0)
                {
                    GrandBattleTask = MainBattleBridge.ShowGrandBattleMessageDialog(resultModel.ResultMessageList);
                }

            }, () =>
            {
                if (EndingTask != null) EndingTask.Stop();
                BackToMain();
            }) : Routine2.Empty();
        }

        /// <summary>
        /// Shows the indicator and drops the banner; ShowClearView removes the indicator again once
        /// the clear view exists.
        /// </summary>
        private IEnumerator PrepareClearView()
        {
            return Routine2.Func(() =>
            {
                ApplicationUtils.ShowIndicator();
                RemoveResultView();
            });
        }

        /// <summary>
        /// Used only in PvP, after clearView has been created; the cast requires the PvP result
        /// view to be an IColleague.
        /// </summary>
        private IEnumerator PrepareBattleEndMediator()
        {
            return Routine2.Func(() =>
            {
                BattleEndTouchEventMediator.Instance.Initialize(_gameMaster);
                BattleEndTouchEventMediator.Instance.AddColleague((IColleague)clearView);
            });
        }

        /// <summary>
        /// Created by ShowClearView, cast to EventDispatcher by the tap logic, and destroyed by
        /// RemoveClearView.
        /// </summary>
        private IDisplay clearView = null;
        /// <summary>
        /// The first step creates the view: PvP uses the bridge's result view, other modes a
        /// BattleClearView titled "Area -Stage-". The later steps are lazy so they read the view
        /// that was just built. After it shows, the battle world and pools are destroyed.
        /// </summary>
        private IEnumerator ShowClearView()
        {
            var env = BattleEnvironment.Instance;
            var battle = _gameMaster.Battle;
            var rewardRegistry = RewardRegistry.Instance;

            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    if (_main.OtherCam != null) _main.OtherCam.SetActive(true);
                    UniSWFUtils.StartInteraction();
                    // クリア演出Viewの作成
                    clearView = ApplicationSettings.IsGameModePvP ? MainBattleBridge.CreatePvPResultView(battle.Result, rewardRegistry, IsRecovering) :
                                BattleClearView.Create(battle.Result, env.IsRetryEnable, env.IsEvent, rewardRegistry.Rewards, rewardRegistry.FstTmRewards, env.HaveChanceFirstPlayReward, rewardRegistry.RankUpInfo,
                                    string.Format("{0} -{1}-", env.AreaName, env.StageName));

                    ApplicationUtils.RemoveIndicator();
                }),
                Routine2.Parallel(
                    Routine2.Lazy(() => Routine2.Serial(
                        ApplicationSettings.IsGameModePvP ? PrepareBattleEndMediator() : Routine2.Empty(),
                        Routine2.Lazy(() => BattleBGM.PlayEndingSound(_gameMaster)),
                        Routine2.Parallel(clearView.Show(), UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT)),
                        Routine2.Func(() =>
                        {
                            PieceAtlas.SetVisible(battle.WaveID, false);
                            BattleObjectPool.Destroy();
                            BattleWarmup.ClearPool();
                            WorldScene.DestroyWorld();
                        }),
                        ExtraEndingTask != null && clearView is BattleClearView ? ExtraEndingTask((clearView as BattleClearView).FstTimeRewardLabelGlobalLoc) : Routine2.Empty()
                    ))
                )
            );
        }


        /// <summary>
        /// Both flags are reset first, so a second wait after a failed continue starts clean. In
        /// how-to mode IsWaiting is false and the loop passes at once.
        /// </summary>
        private IEnumerator WaitTapClearView()
        {
            IsWaiting = false;
            IsRetry = false;
            
            IsWaiting = !ApplicationSettings.IsGameModeHowToBattle;
            
            ((EventDispatcher)clearView).addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);

            // The back hard key is accepted only during the wait; its handler also ends the wait.
            EnabledBackHardKey(true);
            while (IsWaiting) yield return null;
            ((EventDispatcher)clearView).removeAllEventListeners(MouseEvent.MOUSE_DOWN);
            EnabledBackHardKey(false);
        }

        protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            IsWaiting = false;
            base.OnBackHardKeyEvent(sender, args);
        }

        /// <summary>
        /// Decides from the tapped object's name whether to keep waiting, retry or end the wait.
        /// </summary>
        private void MouseEventHandler(CEvent e)
        {
            var target = e.target as DisplayObject;
            var targetName = target.name;

            PlayTapSound(targetName);

            // クエストのクリア時はアイテムをタップしたら詳細を表示
            if (ApplicationSettings.IsGameModeQuest && _gameMaster.Battle.IsClear && targetName.Contains("reward_"))
            {
                // Reward names are split on '_': the second part is the group and the last part
                // the id. Example: "reward_EVOITEM_12" gives group EVOITEM and id 12.
                var rid = targetName.Split('_').Last();
                var grp = targetName.Split('_')[1];

                var card = RewardRegistry.Instance.RewardCards.FirstOrDefault(c => c.UqId == rid);

                if (card == null)
                {
                    switch (grp)
                    {
                        case "EVOITEM": MainBattleBridge.ShowEvItemNamePlate(rid, target, target.parent); break;
                        default: break;
                    }
                }
                else
                {
                    // Taps are detached while the card detail is open and reattached when it
                    // closes. IsWaiting is left unchanged, so reward taps never end the wait.
                    var dispatcher = clearView as EventDispatcher;
                    dispatcher.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
                    MainBattleBridge.ShowCardDetail(card, () =>
                    {
                        dispatcher.addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);
                    });
                }

                AudioManager.PlayAudioEvent("sfx_sys002");
            }
            else if (ApplicationSettings.IsGameModeQuest && !BattleEnvironment.Instance.IsRetryEnable && _gameMaster.Battle.IsLose)
            {
                IsRetry = false;
                IsWaiting = (targetName != "btn_top");
                return;
            }
            else if (_gameMaster.Battle.IsWinOrClear || ApplicationSettings.IsGameModePvP)
            {
                IsWaiting = (targetName != "btn_top");
                return;
            }
            // リトライ
            else if (targetName == "btn_retry")
            {
                IsRetry = true;
                IsWaiting = false;
            }
            else
            {
                // On a retryable loss, btn_giveup ends the wait without retry; any other target
                // keeps it waiting.
                IsWaiting = (targetName != "btn_giveup");
            }
        }

        /// <summary>
        /// Only the three button names make a sound; the stage's click sound is used when set,
        /// otherwise the default.
        /// </summary>
        private void PlayTapSound(string type = null)
        {
            if (type == null) return;
            if (type != "btn_giveup" && type != "btn_retry" && type != "btn_top") return;

            var env = BattleEnvironment.Instance;
            var soundID = !string.IsNullOrEmpty(env.StageSelectClickSE) ? env.StageSelectClickSE : "sfx_sys002";
            AudioManager.PlayAudioEvent(soundID);
        }

        private void ConsumeStarDust()
        {
            // When using the item succeeds, the board is rebuilt from a recorded snapshot and the
            // battle restarts. On failure the clear view waits for another tap and the same
            // retry-or-register choice runs. The second callback marks a retry and records a
            // RETRY_RECOVERING snapshot.
            MainBattleBridge.UseContinueGameItem(UniSWFUtils.StageRef, isSuccess =>
            {
                if (isSuccess)
                {
                    BattleState.DestroyBoardCntrl();

                    // リトライ先は敵配置スナップショットから始める
                    _snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.WaveID] = false;
                    _snapshoot.Mode = SnapShootMode.RECORD;
                    UnityUtils.StartCoroutine(BackToBattle());
                }
                else
                {
                    UnityUtils.StartCoroutine(Routine2.Serial(WaitTapClearView(), Routine2.Lazy(() => IsRetry ? 
                        RetryProcess() : Routine2.Serial(CallRegist(), QuestEndProcess()))));
                }
            }, () =>
            {
                _gameMaster.Battle.Retry();
                // The opponent's current HP is kept in QuestState for the restarted battle.
                QuestState.OpponentHP = _gameMaster.OpponentsDeck.CurrentHP;
                _snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.RETRY_RECOVERING, true, true);
            });
        }

        private void ResetSubTotalDMGDisp()
        {
            SubTotalDMGDisplayFactory.Reset();
        }

        /// <summary>
        /// Safe to call repeatedly; it does nothing when no view exists.
        /// </summary>
        private void RemoveClearView()
        {
            if (clearView == null)
                return;

            clearView.Destroy();
            clearView = null;
        }

        private void RemoveResultView()
        {
            if (resultView == null) return;

            resultView.Destroy();
            resultView = null;
        }

        /// <summary>
        /// Returns at once when the friend step is skipped, in how-to mode, on a retryable quest
        /// that was not cleared, when the helper is already a friend, or in a tower event.
        /// </summary>
        private IEnumerator ApplyHelperAsFriend()
        {
            if (IsFriendSkip) yield break;
            if (ApplicationSettings.IsGameModeHowToBattle) yield break;

            if (ApplicationSettings.IsGameModeQuest && !_gameMaster.Battle.IsClear && BattleEnvironment.Instance.IsRetryEnable)
            {
                yield break;
            }
        
            var battleEnv = BattleEnvironment.Instance;
            if (battleEnv.HasHelper && battleEnv.IsHelperFriend)
            {
                yield break;
            }

            // Towerイベントの場合ヘルパーの参戦制は実装しない
            if (battleEnv.IsTowerEvent)
            {
                yield break;
            }

            var waiting = true;

            var pvp = PvP.Instance;
            // In PvP the opponent counts as an NPC if either the live PvP instance or the recorded
            // snapshot says so.
            var helperIsOpponentNPC = ApplicationSettings.IsGameModePvP && (pvp.IsOpponentNPC || _snapshoot.PvP.IsOpponentNPC);
            MainBattleBridge.ApplyFriend(helperIsOpponentNPC, battleEnv, UniSWFUtils.StageRef, 
                (b) =>
                {
                    waiting = false;
                });

            while (waiting) yield return null;
        }

        private IEnumerator BackToBattle()
        {
            ApplicationUtils.ShowIndicator();

            // Pending tasks are cleared so the next wave's ending does not run leftovers from this
            // one.
            PvPCampaignTask = CampaignTask = ParticularTask = GrandBattleTask = null;
            
            ResetSubTotalDMGDisp();
            RemoveClearView();
            RemoveResultView();

            _snapshoot.Mode = SnapShootMode.RECORD;
            // The wave's GameMaster goes; Reset keeps its player's HP for the next wave's GameStart.
            _main.Reset();
            
            ChangeState(State.START_UP); // 変更順に注意
            PlayerUI.DestroyHpBar();
            EnemyUI.DestroyHpBar();

            // Unused assets are unloaded only after the state change, while the indicator is still
            // shown.
            yield return STResources.UnloadUnusedAssets();

            ApplicationUtils.RemoveIndicator();
        }

        /// <summary>
        /// Starts the return as its own coroutine; a call made once this state is no longer current
        /// does nothing.
        /// </summary>
        private void BackToMain()
        {
            UnityUtils.StartCoroutine(BackToMainCoroutine());
        }

        private void BackToTitle()
        {
            UnityUtils.StartCoroutine(BackTotitleCoroutine());
        }

        private IEnumerator BackTotitleCoroutine()
        {
            // Same guard as the main return: nothing happens once another state is current.
            if (CurrentState != this) yield break;

            // 共通Dispose
            yield return Dispose();

            yield return MainBattleBridge.BackToTitle();
        }

        private IEnumerator BackToMainCoroutine()
        {
            if (CurrentState != this) yield break;

            MainBattleBridge.ShowLoading();
            yield return null;

            // For non-event battles the main scene gets CLEAR only on a clear and LOSE for any
            // other result, including a wave win; it gets NONE without a battle.
            if (!BattleEnvironment.Instance.IsEvent)
            {
                MainBattleBridge.QuestResult = (_gameMaster == null || _gameMaster.Battle == null) ? BattleResult.NONE :
                                               (_gameMaster.Battle.IsClear) ? BattleResult.CLEAR : BattleResult.LOSE;
            }

            // 共通Dispose
            yield return Dispose();

            // BGMをホームに戻す
            if (!ApplicationSettings.IsGameModeFirstPlay && !ApplicationSettings.IsGameModeHowToBattle)
                AudioUtils.PlayBGM(MainBattleBridge.GetHomeBGM());
                    
            MainBattleBridge.HideLoading();
            ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
        }

        /// <summary>
        /// Resets the shared tasks, including the static ExtraEndingTask, and the snapshot mode. It
        /// then destroys both touch mediators and, a frame apart, the clear and result views, the
        /// jingle and the object pool.
        /// </summary>
        private IEnumerator Dispose()
        {
            if (_snapshoot != null) _snapshoot.Mode = SnapShootMode.RECORD;
            PvPCampaignTask = CampaignTask = ParticularTask = null;
            ExtraEndingTask = null;
            GrandBattleTask = null;

            TouchEventMediator.Instance.Destroy();
            BattleEndTouchEventMediator.Instance.Destroy();

            yield return null;

            RemoveClearView();
            RemoveResultView();

            yield return null;

            AudioUtils.StopJingle();

            BattleObjectPool.Destroy();
         }
    }
}
