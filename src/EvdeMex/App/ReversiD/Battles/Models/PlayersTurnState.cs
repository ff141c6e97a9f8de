/*
 * Runs the player's side of one battle turn, in quest and PvP modes, as a Unity state. Start
 * checks for pass or resume cases, then builds a coroutine chain: staging and draw, a check for a
 * battle already decided by the draw, then touch interaction. In PvP a parallel packet wait runs
 * too; its callbacks flip flags that the interaction and next-state waits poll each frame. A move
 * goes through SendTurn, which guards against double submission, records a snapshot and plays the
 * placement before NextState picks END or OPPONENT_TURN. PlayersTurnInteraction turns screen taps
 * into SendTurn or ConfusedSubmit calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using PlayerUI = EvdeMex.App.ReversiD.Battles.Views.PlayerUI;
using ConfusionRegistry = EvdeMex.App.ReversiD.Battles.Core.Models.ConfusionRegistry;
using TraverseContext = EvdeMex.App.ReversiD.Battles.Core.Models.TraverseContext;
using BattleEnvironment = EvdeMex.App.ReversiD.Battles.Environment.BattleEnvironment;
using PlaceCommand = EvdeMex.App.ReversiD.Battles.Core.Models.PlaceCommand;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    public class PlayersTurnState : BattleState, IBattleState, IColleague
    {
        /// <summary>
        /// Created only in PvPTask, so outside PvP it stays null and every write to it is
        /// null-guarded. SendTurn, ConfusedSubmit and Timeout all record the chosen move here, so
        /// Timeout can hand back a move that was picked earlier.
        /// </summary>
        IPlaceCommand placeCommand;
        /// <summary>
        /// Polled every frame by WaitStartPvPInteraction; it becomes true only through the
        /// onTimeoutOther callback given in PvPTask.
        /// </summary>
        private bool canInteractionOnPvP;
        /// <summary>
        /// Polled by WaitAllowNextState in PvP; the disconnect callbacks set it, which lets a
        /// finished placement go on to NextState.
        /// </summary>
        private bool allowNextTurn;
        /// <summary>
        /// Holds the running turn chain and, after a submit, the presentation chain, so that
        /// PreventTask on Disconnect stops whichever one is current.
        /// </summary>
        private Routine2 task;
        /// <summary>
        /// Reset in Start; SendTurn subtracts it from the current real time to log how long the
        /// player thought.
        /// </summary>
        private float thinkStartTime;
        /// <summary>
        /// Set after the draw; when true the turn ends without any interaction.
        /// </summary>
        private bool isBattleEndAfterDraw;
        PlayersTurnInteraction interaction;
        private Vector2 placedCellLoc;
        /// <summary>
        /// Set once a move is accepted in SendTurn and reset in Start; it makes later SendTurn
        /// calls return false and tells Timeout that a move is already under way.
        /// </summary>
        bool _sendTurnSemaphore;

        public PlayersTurnState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
        {
            // Paired with UnSubscribePlayerDisconnect in TearDown.
            SubscribePlayerDisconnect();
        }

        /// <summary>
        /// プレイヤーのターン開始
        /// </summary>
        public override void Start()
        {
            // Registration is undone in TearDown and DestroyColleague.
            TouchEventMediator.Instance.AddColleague(this);

            bool isPvP = ApplicationSettings.IsGameModePvP;

            // Interaction stays off until the staging chain ends, so taps during the draw
            // animation are ignored.
            StopInteraction();
            EnabledBackHardKey(true);

            _sendTurnSemaphore = false;
            thinkStartTime = Time.realtimeSinceStartup;

            // Against an NPC opponent in PvP, losing the network ends the turn through the
            // disconnect callback instead of starting it.
            if (isPvP && PvP.Instance.IsOpponentNPC && !NetworkReachabilityChecker.IsOnline())
            {
                PvP.Instance.PlayServer.InvokeDisconnectPlayerCallBack();
                return;
            }

            if (isPvP)
            {
                ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
                ChatPresentation.EnabledAll();
            }

            // 合体スキルにより敵ターンスキップした場合、プレイヤーのターン開始
            if (!isPvP)
            {
                // A resumed or skipped-enemy turn has already drawn, so it skips the KPI turn
                // count, the pass checks and the staging chain, and only rebuilds the cell
                // highlights for the current board.
                if (_gameMaster.IsAlreadyDrawnThisTurn)
                {
                    // The cells the bench can take now (the board changed since the draw, or was resumed).
                    ComboablePresentation.Initialize(_gameMaster, _gameMaster.PlayersDeck.BackStage.Entries);
                    StartInteraction();
                    return;
                }
            }
            _gameMaster.BattleKPI.AddTurnCount();

            // Both pass cases turn off all input first, so the only way on is the pass dialog.
            if (_gameMaster.PlayersDeck.IsEmpty)
            {
                StopAllInteraction();
                ShowPassDialog();
                return;
            }

            // ボード上にターンプレイヤーのコマがなく、コマを置けない場合
            if (!_gameMaster.HasPlayerPuttableCell)
            {
                StopAllInteraction();
                ShowPassDialog();
                return;
            }

            // && binds tighter than ||, so this reads (initiative and turn 1) or (no initiative
            // and turn 2). A player who moves second has first turn at TurnCount 2; at TurnCount 3
            // neither branch holds.
            bool isFirstTurn = _gameMaster.HasPlayerInitiative && (_gameMaster.TurnCount == 1) || !_gameMaster.HasPlayerInitiative && (_gameMaster.TurnCount == 2);

            #region 判定
            if (isPvP)
                task = PvPTask(isFirstTurn);
            else
                task = QuestTask(isFirstTurn);
            #endregion

            // The field is kept so Disconnect can stop this chain.
            UnityUtils.StartCoroutine(task);
        }

        private void PreventTask()
        {
            // Clearing the field after stopping keeps a second call from stopping a stale routine.
            if (task != null)
                task.Stop();
            task = null;
        }

        private void EnableMenu()
        {
            // Outside quest and PvP modes the menu is never enabled or subscribed.
            if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModePvP)
            {
                var enemyUI = EnemyUI.Instance as EnemyUI;
                if (enemyUI == null) return;
                enemyUI.EnableMenu();
                // StartInteraction calls DisableMenu through DisposeInteraction before getting
                // here, so the Tapped handler is not added twice.
                enemyUI.MenuHitArea.Tapped += OnTapMenuButtonHandler;
            }
        }

        private void DisableMenu()
        {
            var enemyUI = EnemyUI.Instance as EnemyUI;
            if (enemyUI == null) return;
            enemyUI.DisableMenu();
            enemyUI.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
        }

        private Routine2 QuestTask(bool isFirstTurn)
        {
            // The boss line plays only on the first wave.
            return Routine2.Serial(
                // バトルの最初だったらボスのセリフを表示させて、少し間を置く
                _gameMaster.Battle.WaveID == 1 ? Routine2.Lazy(BossSerif) : Routine2.Empty(),
                // ターン開始
                StagingTask(isFirstTurn),
                // 合体判定
                Routine2.Lazy(() =>
                {
                    // The branch sits inside Routine2.Lazy so that it reads isBattleEndAfterDraw
                    // after DrawTask, earlier in the serial, has set it.
                    NPCChatProxy.Instance.CheckCondition(_gameMaster);

                    if (isBattleEndAfterDraw)
                    {
                        // The turn count still advances when the draw ends the battle, as if the
                        // turn had been played.
                        _gameMaster.TurnCount++;
                        return Routine2.Then(1.0f, Routine2.Func(NextState));
                    }
                    else
                    {
                        BackstagePresentation.PlayerBS.CreateCursor();
                        StartInteraction();

                        return ChatPresentation.Instance.ShowNPCChat(_gameMaster);
                    }
                })
            );
        }

        private Routine2 PvPTask(bool isFirstTurn)
        {
            // Both flags are cleared for every PvP turn, because the waits that poll them start
            // from false each time.
            canInteractionOnPvP = false;
            allowNextTurn = false;
            placeCommand = new PlaceCommand();

            return Routine2.Serial(
                // ターン開始
                StagingTask(isFirstTurn),
                // 合体判定
                Routine2.Lazy(() =>
                {
                    NPCChatProxy.Instance.CheckCondition(_gameMaster);

                    if (isBattleEndAfterDraw)
                    {
                        _gameMaster.TurnCount++;
                        return Routine2.Then(1.0f, Routine2.Func(NextState));
                    }
                    else
                    {
                        // The packet wait, the interaction start and the NPC chat run together;
                        // interaction begins only once canInteractionOnPvP is set by
                        // onTimeoutOther, and onTimeout hands the packet layer whatever move
                        // Timeout returns.
                        return Routine2.Parallel(
                            // パケットを待つ
                            PvP.Instance.Game_TurnOwner(placeCommand,
                                onTimeoutOther: () => canInteractionOnPvP = true,
                                onTimeout: Timeout,
                                onDisconnectOther: () => allowNextTurn = true,
                                onDisconnect: () => allowNextTurn = true
                            ),

                            // インタラクション開始
                            Routine2.Serial(
                                WaitStartPvPInteraction(),
                                Routine2.Func(BackstagePresentation.PlayerBS.CreateCursor),
                                Routine2.Func(StartInteraction)
                            ),

                            // NPCチャット
                            Routine2.Lazy(() => ChatPresentation.Instance.ShowNPCChat(_gameMaster))
                        );
                    }
                })
            );
        }

        /// <summary>
        /// On the first turn the banner is shown once alongside the draw; on later turns it slides
        /// in first, and its slide-out starts 0.8 seconds into the draw so the two overlap.
        /// </summary>
        private IEnumerator StagingTask(bool isFirstTurn)
        {
            if (isFirstTurn)
            {
                return Routine2.Serial(
                    TurnWarmUpTask(),
                    Routine2.Parallel(
                        DrawTask(),
                        ShowTurnStart()
                    )
                );
            }

            var turnstart = TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion);
            return Routine2.Serial(
                turnstart.ShowIn(true),
                TurnWarmUpTask(),
                Routine2.Parallel(
                    DrawTask(),
                    Routine2.Then(0.8f, turnstart.ShowOut(true))
                )
            );
        }

        /// <summary>
        /// After the draw the battle result is checked at once; if it is decided, no highlighting
        /// is set up.
        /// </summary>
        private IEnumerator DrawTask()
        {
            return Routine2.Serial(
                Draw(),
                Routine2.Func(() =>
                {
                    isBattleEndAfterDraw = _gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID));

                    if (isBattleEndAfterDraw)
                        return;

                    // In first-play mode only the card at index 2 of AllEntries is offered:
                    // highlights are built for it alone, its cell colours are set and it is
                    // pre-selected.
                    IBattleCard Showed = ApplicationSettings.IsGameModeFirstPlay ? _gameMaster.PlayersDeck.BackStage.AllEntries[2] : null;

                    ComboablePresentation.Initialize(_gameMaster, Showed == null ? _gameMaster.PlayersDeck.BackStage.Entries : new List<IBattleCard>() { Showed });

                    if (Showed != null)
                    {
                        ComboablePresentation.UpdateCellColor(Showed);
                        // The first play's card is chosen for the player (its touch areas hold none).
                        BackstagePresentation.PlayerBS.SelectGameFigure(2);
                    }
                })
            );
        }

        private IEnumerator TurnWarmUpTask()
        {
            // Outside first-play mode the warm-up is skipped for turn counts 1 and 2 and runs from
            // turn 3 on.
            return ApplicationSettings.IsGameModeFirstPlay || _gameMaster.TurnCount > 2
                ? Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn(_gameMaster, false))
                : Routine2.Empty();
        }

        /// <summary>
        /// The HP bar correction runs after the draw routine, so it reflects the drawn state.
        /// </summary>
        private IEnumerator Draw()
        {
            return Routine2.Lazy(
                () => Routine2.Serial(
                    _gameMaster.Draw(_gameMaster.PlayersRegion, TraverseContext.NORMAL),
                    CorrectHpBarView()
                )
            );
        }

        private IEnumerator WaitStartPvPInteraction()
        {
            ((PlayerUI)PlayerUI.Instance).ShowWaitingOpponent();

            // Waits one frame at a time with the waiting overlay shown until the flag is set;
            // without onTimeoutOther firing, this never ends.
            while (!canInteractionOnPvP)
            {
                yield return null;
            }

            ((PlayerUI)PlayerUI.Instance).HideWaitingOpponent();
        }

        private IEnumerator ShowTurnStart()
        {
            return TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion).Show(true);
        }

        private void OnTapMenuButtonHandler(object sender, EventArgs e)
        {
            // Tapping the menu goes out as a mediator message; Receive handles TapMenuButton by
            // calling OnDownMenu.
            SendMessage(new TouchScriptMessage(BattleUIEvent.TapMenuButton, this, sender, e));
        }

        private void OnDownMenu()
        {
            // A tap on a menu button whose mouse input is disabled does nothing.
            if (!((EnemyUI)(EnemyUI.Instance)).MenuBtn.mouseEnabled) return;
            StopAllInteraction();
            // The first callback gives up the battle, but only in quest mode; the second restarts
            // input in quest mode, or in PvP once the opponent wait has ended.
            _menuCntrl.Show(
                () =>
                {
                    if (ApplicationSettings.IsGameModeQuest)
                    {
                        ChangeState(State.GIVEUP);
                    }
                },
                () =>
                {
                    if (ApplicationSettings.IsGameModeQuest || (ApplicationSettings.IsGameModePvP && canInteractionOnPvP))
                    {
                        StartInteraction();
                    }
                }
            );
        }

        private void ShowPassDialog()
        {
            // Interaction detection is off while the dialog is open.
            EnableInteraction = false;

            MainBattleBridge.CreatePassDialog(String.Empty, "自己的回合PASS",
                (IAlert sender, int result) =>
                {
                    // Any dialog result passes the turn and then decides the next state.
                    UnityUtils.StartCoroutine(Routine2.Serial(
                        _gameMaster.Pass(TraverseContext.NORMAL),
                        Routine2.Func(NextState)
                    ));
                }
            );
        }

        private void NextState()
        {
            PieceInteractionProxy.Instance.DeselectPieceAll();

            // The result is recomputed here, so a battle that ended during the move goes to END
            // instead of the opponent's turn.
            if (_gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID)))
            {
                ChangeState(State.END);
            }
            else
            {
                ChangeState(State.OPPONENT_TURN);
            }
        }

        /// <summary>
        /// Timeout of the player's turn
        /// </summary>
        private IPlaceCommand Timeout()
        {
            // Input stops first so no tap can race the automatic move.
            StopInteraction();
            BackstagePresentation.RemoveCursor();

            // NOTE: 表示処理が終了するよりも前にPlaceCommandを返す場合が起こるのでその対応
            // SendTurn を受けた時点でPlaceCommandはなんらかの値がセットされている状態なので
            // その場合はPlaceCommandからボードに置く場所をとっていつも通りに処理して
            // PlaceCommandそのものはそれが失われてなければそのままで返す
            if (placeCommand.HasCommand)
            {
                return placeCommand;
            }

            // NOTE: 未入力状態でSendTurn が 呼ばれた場合
            if (_sendTurnSemaphore)
                return placeCommand;

            // Select an empty cell
            List<ICell> emptyCell = _gameMaster.Board.PuttableCells(_gameMaster.PlayersRegion);
            // Random.value can be 1.0, which would give an index equal to Count; the Min clamps
            // it. With 5 cells, 1.0 gives 5.0, floored to 5, clamped to 4.
            float rand = UnityEngine.Random.value * emptyCell.Count;
            ILocation location = emptyCell[Mathf.Min(Mathf.FloorToInt(rand), emptyCell.Count - 1)].Location;

            // NOTE: 強い駒を自動選択するようにしてる
            List<IBattleCard> backstage = _gameMaster.PlayersDeck.BackStage.Entries;
            int strongest = backstage.Max(card => card.ATK);
            // The card with the highest ATK is taken; on a tie the first one in backstage order
            // wins.
            string selectEntry = backstage.FirstOrDefault(card => card.ATK == strongest).UqId;

            BackstagePresentation.PlayerBS.SelectGameFigure(selectEntry);

            if (_gameMaster.ConfusionRegistry.IsConfusing(selectEntry))
            {
                // True when no roulette is running yet. In that case the roulette is started and
                // the submit waits 1.5 seconds.
                bool startsRoulette = !ConfusePresentation.IsDoingRoulette;
                if (startsRoulette)
                {
                    ConfusePresentation.Update(selectEntry);
                }

                // A confused card goes through the roulette path; the 1.5 second wait is used only
                // when this call has just started the roulette.
                ConfusedSubmit(startsRoulette ? 1.5f : 0, location);
            }
            else
            {
                // A roulette left running from an earlier selection is updated to the auto-picked
                // card before the normal submit.
                if (ConfusePresentation.IsDoingRoulette)
                {
                    ConfusePresentation.Update(selectEntry);
                }

                // Send turn
                SendTurn(location.Col, location.Row, selectEntry);
            }

            // The command is filled in again after submitting, so the returned value always holds
            // the random cell and strongest card.
            placeCommand.Place(location.Col, location.Row, selectEntry);

            return placeCommand;
        }

        internal override void Disconnect(string message = null)
        {
            base.Disconnect(message);
            // Both the turn chain and any running presentation are stopped, and input is turned
            // off.
            PreventTask();
            StopAllInteraction();
        }
        #region Interface

        public override void TearDown()
        {
            // Undoes the registration, back-key hook and disconnect subscription made in Start and
            // the constructor.
            TouchEventMediator.Instance.RemoveColleague(this);
            EnabledBackHardKey(false);
            CloseBattleMenu();
            BackstagePresentation.RemoveCursor();
            DisposeInteraction();
            UnSubscribePlayerDisconnect();
        }

        public override void Update()
        {
            if (interaction == null) return;
            // Input polling happens only while an interaction object exists.
            interaction.Update();
        }

        public bool EnableInteraction
        {
            // Without an interaction object the getter reads false and the setter does nothing.
            get { return interaction != null && interaction.DetectInteraction; }
            private set
            {
                if (interaction == null)
                    return;
                interaction.DetectInteraction = value;
            }
        }

        /// <summary>
        ///     Starts to interact of user
        /// </summary>
        private void StartInteraction()
        {
            // The old interaction is disposed first, so only one object ever polls input.
            DisposeInteraction();

            EnableMenu();

            interaction = new PlayersTurnInteraction(this);
            // Pieces become selectable again; StopAllInteraction turns them off.
            PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
            PieceInteraction.CanSelectPiece = true;
        }

        /// <summary>
        ///     Stops to interact of user
        /// </summary>
        private void StopAllInteraction()
        {
            // StopInteraction keeps the interaction object and only pauses it; this also hides the
            // character detail and disables all pieces.
            StopInteraction();

            CharaDetailPresentation.Hide();
            PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
        }

        private void StopInteraction()
        {
            // The interaction object survives, so StartInteraction or a re-enable can resume it.
            DisableMenu();
            EnableInteraction = false;
            PieceInteraction.CanSelectPiece = false;
        }

        private void DisposeInteraction()
        {
            DisableMenu();

            if (interaction != null)
            {
                interaction.Destroy();
            }
            interaction = null;
        }

        /// <summary>
        /// The player's turn
        /// Select a card and submit
        /// </summary>
        /// <returns>false if any wrong</returns>
        internal bool SendTurn(int col, int row, string uqid)
        {
            // A second submit in the same turn is rejected, including one from ConfusedSubmit's
            // delayed call after Timeout has already sent.
            if (_sendTurnSemaphore)
                return false;

            try
            {
                _gameMaster.BattleKPI.SetElapsedTime(uqid, Time.realtimeSinceStartup - thinkStartTime, _gameMaster.TurnCount);

                // NOTE: How To Battle
                if (ApplicationSettings.IsGameModeHowToBattle && _gameMaster.TurnCount < 6 ||
                    ApplicationSettings.IsGameModeFirstPlay && _gameMaster.TurnCount < 13)
                {
                    try
                    {
                        IPlaceCommand command = BattleScenario.GetScenario(_gameMaster);

                        if (command.Col > -1 && command.Row > -1)
                        {
                            if (command.Col != col || command.Row != row)
                            {
                                // Returning false leaves the semaphore unset, so the player can
                                // tap again.
                                return false;
                            }
                            if (command.UqId != null && command.UqId != uqid)
                            {
                                return false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // 不正なシナリオだった場合のケア
                    }
                }

                // Set before any side effects, so re-entry during the placement is refused.
                _sendTurnSemaphore = true;

                StopInteraction();
                CloseBattleMenu();

                IDeck deck = _gameMaster.PlayersDeck;
                if (placeCommand != null)
                {
                    placeCommand.Place(col, row, uqid);
                }

                // The placement routine is built before the snapshot is recorded and only plays
                // later in StartPresentation.
                IEnumerator putEnum = _gameMaster.PutPiece(_gameMaster.PlayersRegion, deck.BackStage.GetCardByUqId(uqid), col, row, TraverseContext.NORMAL);

                // Quest snapshots resume at the opponent's turn and other modes at the player's
                // turn.
                if (ApplicationSettings.IsGameModeQuest)
                    _snapshoot.RecordSnapshoot(State.OPPONENT_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
                else
                    _snapshoot.RecordSnapshoot(State.PLAYERS_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);

                StartPresentation(Routine2.Serial(
                    putEnum,
                    CorrectHpBarView(),
                    !_gameMaster.CheckEndOfGame()
                        ? Routine2.Lazy(() => BattleVoice.SayBossVoice(GetBossCard(), _gameMaster.OpponentsDeck))
                        : Routine2.Empty()
                ), uqid);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        internal void ConfusedSubmit(float delay = 0, ILocation location = null)
        {
            // The card id is read before input stops, so the selection made when the submit was
            // triggered is used.
            string selectedUqId = BackstagePresentation.PlayerBS.SelectedFiguresInternalID;
            StopInteraction();
            AudioManager.PlayAudioEvent("sfx_sys002");

            if (location == null)
            {
                // With no location given, ConfusionRegistry picks the cell from the current
                // region's puttable cells, the battle number and the turn count, so a tapped cell
                // is not used.
                location =
                    ConfusionRegistry.DecideLoction(
                        _gameMaster.Battle.BattleNO,
                        "1234",
                        true, _gameMaster.TurnCount,
                        _gameMaster.Board.PuttableCells(_gameMaster.CurrentRegion)
                    ).Location;
            }
            // Recording the move before the roulette lets a Timeout during the animation return it
            // through its HasCommand check.
            if (placeCommand != null)
            {
                placeCommand.Place(location.Col, location.Row, selectedUqId);
            }

            // The roulette settles on the chosen cell before SendTurn runs, after the optional
            // delay and a 0.3 second pause.
            UnityUtils.StartCoroutine(Routine2.Serial(
                Routine2.Wait(delay),
                ConfusePresentation.FixRoulette(location, 7, 0.15f),
                Routine2.Wait(0.3f),
                Routine2.Func(() => { SendTurn(location.Col, location.Row, selectedUqId); })
            ));
        }

        void StartPresentation(IEnumerator presentation, string cardUqId)
        {
            ComboablePresentation.Dispose();
            DisableMenu();
            BackstagePresentation.PlayerBS.Submit(cardUqId);

            // Replacing the turn chain here lets Disconnect stop the presentation as well.
            task = Routine2.Serial(
                presentation,
                Routine2.Lazy(() => WaitAllowNextState()),
                Routine2.Func(NextState)
            );

            UnityUtils.StartCoroutine(task);
        }

        IEnumerator WaitAllowNextState()
        {
            // Outside PvP the next state follows the placement straight away.
            if (!ApplicationSettings.IsGameModePvP)
            {
                yield break;
            }

            ((PlayerUI)PlayerUI.Instance).ShowWaitingOpponent();

            while (!allowNextTurn)
            {
                yield return null;
            }

            ((PlayerUI)PlayerUI.Instance).HideWaitingOpponent();
        }

        protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            // The back key is ignored while an alert is showing.
            if (Alert.IsActive)
            {
                return;
            }

            // With no board controller the back key opens the menu; otherwise it closes the menu
            // and restarts input.
            if (_boardCntrl == null)
            {
                OnDownMenu();
            }
            else
            {
                _menuCntrl.Close(true);
                StartInteraction();
            }
        }
        #endregion

        #region Interface for colleague messenger
        /// <summary>
        /// Always reports itself as able to receive mediator messages.
        /// </summary>
        public bool Receivable { get { return true; } }

        public void SendMessage(ITouchMessage message = null)
        {
            TouchEventMediator.Instance.Listen(message);
        }

        public void Receive(ITouchMessage message)
        {
            // Other touch events are ignored.
            if (message.TouchEvent == BattleUIEvent.TapMenuButton)
            {
                OnDownMenu();
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }
        }

        public void DestroyColleague()
        {
            TouchEventMediator.Instance.RemoveColleague(this);
        }
        #endregion
    }
    #region Inner Trigger
    class PlayersTurnInteraction
    {
        protected PlayersTurnState _ownner;
        internal bool DetectInteraction;
        protected float _pressThreshold = 0.2f; //押下判定の閾値

        private GameBoardCellView cellView = null;

        #region Constructor

        /// <summary>
        /// Cells and skill icons are highlighted only when no card is selected yet.
        /// </summary>
        internal PlayersTurnInteraction(PlayersTurnState ownner)
        {
            _ownner = ownner;
            if (BackstagePresentation.PlayerBS.SelectedCard == null)
            {
                ComboablePresentation.HighlightPuttableCells();
                ComboablePresentation.HighlightBSSkillIcons();
            }
            DetectInteraction = true;
        }

        #endregion

        #region Protect Method
        /// <summary>
        /// 座標情報からヒットしたゲームオブジェクトのMonoBehaviourコンポーネントを返す
        /// </summary>
        /// <returns></returns>
        protected static MonoBehaviour CheckHit(Vector3 target)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(target);

            // Casts a ray from the main camera through the screen point and returns the hit
            // object's MonoBehaviour, or null when nothing is hit.
            return Physics.Raycast(ray, out hit) ? hit.transform.gameObject.GetComponent("MonoBehaviour") as MonoBehaviour : null;
        }

        /// <summary>
        /// 座標情報からヒットしたゲームオブジェクトのMonoBehaviourコンポーネントを返す
        /// </summary>
        /// <returns></returns>
        protected static MonoBehaviour CheckHit2(Vector3 target)
        {
            RaycastHit hit;
            // Same as CheckHit, but through the overlay particle camera, where the confused-submit
            // button is hit-tested.
            Ray ray = OverlayParticlesCamera.OVLParticleCam.ScreenPointToRay(target);

            return Physics.Raycast(ray, out hit) ? hit.transform.gameObject.GetComponent("MonoBehaviour") as MonoBehaviour : null;
        }
        #endregion

        internal void Submit(int col, int row)
        {
            // Uses the currently selected card; the interaction is torn down only when SendTurn
            // accepts the move.
            if (_ownner.SendTurn(col, row, BackstagePresentation.PlayerBS.SelectedFiguresInternalID))
            {
                CharaDetailPresentation.Reset();
                Destroy();
            }
        }

        internal void Update()
        {
            //Stop dealing if it's freezing
            if (!DetectInteraction)
            {
                // Also returns early while character details are shown, so a tap there does not
                // reach the board.
                return;
            }

            if (CharaDetail.IsShow)
                return;

            if (Input.touchCount > 0)
            {
                // Only the start of the first touch counts; holds, moves and further touches are
                // ignored.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    Next();
                }
            }
        }

        internal void Destroy()
        {
        }

        void Next()
        {
            // The confused-submit button is checked first and takes priority over any cell under
            // it.
            var confusedSubmit = CheckHit2(Input.mousePosition) as ConfusedSubmit;
            if (confusedSubmit != null)
            {
                _ownner.ConfusedSubmit();
                return;
            }

            cellView = CheckHit(Input.mousePosition) as GameBoardCellView;

            // A cell tap counts only with chat closed, a cell the highlighting allows, and a card
            // selected.
            bool tapOnCell = cellView != null && !ChatPresentation.IsChatOpened && ComboablePresentation.CanPutPiece(cellView) && BackstagePresentation.PlayerBS.HasSelectedFigure;

            // While a roulette runs, a valid cell tap starts the confused submit and any other tap
            // is dropped.
            if (ConfusePresentation.IsDoingRoulette)
            {
                if (tapOnCell)
                {
                    _ownner.ConfusedSubmit();
                }
                return;
            }

            if (tapOnCell)
            {
                Submit(cellView.Col, cellView.Row);
            }
        }
    }
    #endregion
}
