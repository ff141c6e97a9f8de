/*
 * Runs the opponent's turn in a battle, in both PvP and quest modes. Start either shows a pass
 * dialog or launches a coroutine that warms up assets, draws cards and stages the turn. In PvP the
 * move arrives over the network and in quest mode it comes from GameAI; either way it lands in
 * placeCommand, which Update polls every frame until a command is present. PutOpponentPiece then
 * places the piece, records a recovery snapshot and plays the presentation. NextState runs after
 * the presentation or after a pass, and moves to END or PLAYERS_TURN.
 */
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Models {
	/// <summary>
	/// 盤面状態：相手の手番
	/// </summary>
	public class OpponentsTurnState : BattleState, IColleague {
		/// <summary>
		/// Filled either by the PvP receiver or by a GameAI callback; Update treats null as "still
		/// thinking".
		/// </summary>
		private IPlaceCommand placeCommand;
		/// <summary>
		/// Set once a command has been acted on, so later Update calls never place a second piece
		/// in the same turn.
		/// </summary>
		private bool receivedCmd = false;
		/// <summary>
		/// The running turn coroutine, kept so Disconnect can stop it.
		/// </summary>
		private Routine2 task;
		/// <summary>
		/// Written by DrawTask and read after the draw has run, so it must be read from a lazily
		/// built step.
		/// </summary>
		private bool isBattleEndAfterDraw = false;
		private ComboableWorker comboableWorker;
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OpponentsTurnState(BattleMain main, BattleSnapShoot recoveryInfo = null)
		    : base(main, recoveryInfo) {
			SubscribePlayerDisconnect();
			if (ApplicationSettings.IsGameModePvP) {
				ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
			}
		}
		#endregion
		/// <summary>ステート開始</summary>
		public override void Start() {
			// DisableMenu removes the tap handler before StartInteraction adds it again in PvP, so
			// the handler stays subscribed once rather than piling up across turns.
			DisableMenu();
			StartInteraction();
			EnabledBackHardKey(true);
			TouchEventMediator.Instance.AddColleague(this);

			// An empty deck or no legal cell both skip the move and go straight to the pass
			// dialog, with interaction off.
			if (_gameMaster.OpponentsDeck.IsEmpty) {
				StopAllInteraction();
				ShowPassDialog();
				return;
			}

			// 相手が設置可能マスがあるかどうか
			if (!_gameMaster.HasOpponentPuttableCell) {
				StopAllInteraction();
				ShowPassDialog();
				return;
			}
			bool isPvP = ApplicationSettings.IsGameModePvP;
			// The lambda is invoked immediately below, so the task starts within Start.
			Action action = () => {
				task = isPvP ? PvPTask() : QuestTask();
				UnityUtils.StartCoroutine(task);
			};
			action();
		}

		private Routine2 PvPTask() {
			return Routine2.Serial(
				// 自分の場に駒がなかった場合にNPCのPlayer中ようチャットを表示
				Routine2.Func(() => {
					NPCChatProxy.Instance.CheckCondition(_gameMaster, null);
				}),
				ShowTurnStart(),
				WarmupTurn(),
				DrawTask(),
				Routine2.Lazy(() => {
					// This lambda is handed to Routine2.Lazy, so the flag is read when the
					// sequence reaches this step, after DrawTask has set it, not while the
					// sequence is built.
					if (isBattleEndAfterDraw) {
						// Ending after the draw still counts as a turn before NextState decides
						// between END and PLAYERS_TURN.
						++_gameMaster.TurnCount;
						return Routine2.Then(1f,
							Routine2.Func(NextState)
						);
					}
					return Routine2.Serial(
						ChatPresentation.Instance.ShowNPCChat(_gameMaster),
						Routine2.Func(() => {
							// An empty reservation command; Game_Opponent fills it when the
							// opponent's move comes, and Update picks it up from there.
							placeCommand = new PlaceRsvCommand();
							// The opponent is thinking until its move comes.
							ThinkingDisplay.Create().Show();
							UnityUtils.StartCoroutine(PvP.Instance.Game_Opponent(placeCommand));
						})
					);
				})
			);
		}

		private Routine2 QuestTask() {
			// TurnCount of 1 selects the first-turn staging in StagingTask.
			bool isFirstTurn = _gameMaster.TurnCount == 1;
			return Routine2.Serial(
				// Bossなので特別セリフ
				_gameMaster.Battle.WaveID == 1 ? Routine2.Lazy(BossSerif) : Routine2.Empty()
				// 手番開始時の文章表示
				,
				StagingTask(isFirstTurn),
				Routine2.Lazy(() => {
					// AIの思考に時間がかかるのでフリーズしているように見えるのを防ぐため先に表示して入る。
					NPCChatProxy.Instance.CheckCondition(_gameMaster, null);

					// 描画で駒を配置可能判定を行った結果ひっくり返される石が無かった場合は何もせずターン終了する。
					if (isBattleEndAfterDraw) {
						++_gameMaster.TurnCount;
						return Routine2.Then(1f,
							Routine2.Func(NextState)
						);
					}
					return Routine2.Serial(
						Routine2.Func(
							() => GameAI.PutPiece(_gameMaster, (cmd) => {
								placeCommand = cmd;
							})
						),
						Routine2.Lazy(() => {
							return ChatPresentation.Instance.ShowNPCChat(_gameMaster);
						})
					);
				})
			);
		}

		private IEnumerator StagingTask(bool isFirstTurn) {
			Routine2 _return;
			// On the first turn the turn-start banner comes after warm-up and draw. On later turns
			// the banner slides in first, then warm-up runs, then it slides out while the draw
			// plays in parallel.
			if (isFirstTurn) {
				_return = Routine2.Serial(
					WarmupTurn(),
					DrawTask(),
					ShowTurnStart()
				);
			} else {
				TurnStartDisplay mTurnStartDisplay = TurnStartDisplay.Create(PlayerType.OPPONENT, _gameMaster.OpponentsRegion);
				_return = Routine2.Serial(
					mTurnStartDisplay.ShowIn(false),
					WarmupTurn(),
					Routine2.Parallel(
						mTurnStartDisplay.ShowOut(false),
						DrawTask()
					)
				);
			}
			return _return;
		}

		private IEnumerator ShowTurnStart() {
			return Routine2.Lazy(() => {
				return TurnStartDisplay.Create(PlayerType.OPPONENT, _gameMaster.OpponentsRegion).Show(false);
			});
		}

		private IEnumerator DrawTask() {
			return Routine2.Serial(
				Routine2.Lazy(() => {
					// Deferred so the draw reads the region and deck state at the moment it runs.
					return _gameMaster.Draw(_gameMaster.OpponentsRegion, TraverseContext.NORMAL);
				}),
				CorrectHpBarView(),
				Routine2.Func(() => {
					// 描画で駒を配置可能判定を行った結果ひっくり返される石が無かった場合は何もせずターン終了する。
					isBattleEndAfterDraw = _gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID));
				}),
				ApplicationSettings.IsGameModePvP ? RegisterOpponentsBSPiece() : Routine2.Empty()
			);
		}

		/// <summary>
		/// PvP only: starts the combo analysis on the backstage cards and holds the sequence until
		/// it completes.
		/// </summary>
		private IEnumerator RegisterOpponentsBSPiece() {
			return Routine2.Serial(
				Routine2.Func(StartComboable),
				WaitComboableWorker()
		);
		}

		public void StartComboable() {
			List<IBattleCard> cards = _gameMaster.OpponentsDeck.BackStage.Entries;

			// A null backstage list stops the turn with an exception instead of starting the
			// worker.
			if (cards == null) {
				throw new Exception("Comboable analysis start failed since cards were null.");
			}

			// The worker gets a clone of the game master, so the pool thread does not read live
			// battle state that the main thread keeps changing.
			comboableWorker = new ComboableWorker(_gameMaster.Clone(), cards);
			ThreadPool.QueueUserWorkItem(new WaitCallback((obj) => {
				comboableWorker.DoWork();
			}));
		}

		public IEnumerator WaitComboableWorker() {
			if (comboableWorker == null) { yield break; }

			if (comboableWorker.IsComp) { yield break; }

			// Polls once per frame; the field is cleared only after completion, so an early exit
			// leaves the finished worker in place.
			while (!comboableWorker.IsComp) {
				yield return null;
			}

			comboableWorker = null;
		}

		private IEnumerator WarmupTurn() {

			IDeck _deck = _gameMaster.OpponentsDeck;

			// Outside first play this is a copy of the deck's backstage list, so the rest card is
			// added only to the preload list.
			List<IBattleCard> entry = ApplicationSettings.IsGameModeFirstPlay ? new List<IBattleCard>() : _gameMaster.OpponentsDeck.BackStage.Entries;

			// From turn 3 on, the first rest card is also preloaded, provided one exists; on turns
			// 1 and 2 card stays null.
			IBattleCard card = _gameMaster.TurnCount > 2 && _deck.HasRestCard ? _deck.RestCards[0] : null;
			if (card != null) {
				entry.Add(card);
			}

			// The list is built now, but asset unloading and pre-instantiation only begin when the
			// returned step runs.
			return Routine2.Lazy(() => {
				return Routine2.Serial(
					UnloadUnusedAssets(),
					BattleWarmup.PreInstantiate(_gameMaster.Battle.WaveID, entry, _gameMaster.OpponentsRegion, false, _gameMaster.SummonsRegistory, true),
					ApplicationSettings.IsGameModeFirstPlay ? BattleWarmup.WarmUp_BasicPaticles() : Routine2.Empty()
				);
			});
		}

		private IEnumerator UnloadUnusedAssets() {
			AsyncOperation async = STResources.UnloadUnusedAssets();

			// Yields one frame at a time until Unity reports the unload finished.
			while (!async.isDone) {
				yield return null;
			}
		}

		#region 抑制
		/// <summary>
		/// 接続切断しました。
		/// </summary>
		/// <param name="message">string</param>
		internal override void Disconnect(string message = null) {
			// Stops the turn coroutine so no further staging or placement runs after the
			// disconnect.
			base.Disconnect(message);
			if (task != null) {
				task.Stop();
			}
			StopAllInteraction();
		}
		#endregion
		#region パブリック
		/// <summary>
		/// 更新
		/// </summary>
		public override void Update() {
			if (receivedCmd) {
				return;
			}
			if (placeCommand == null) {
				return;
			}
			// On timeout with still no command, GameAI chooses the move and replaces placeCommand
			// through its callback. The flag is cleared so this fallback runs only once per
			// timeout.
			if (placeCommand.IsTimeout) {
				placeCommand.IsTimeout = false;
				if (!placeCommand.HasCommand) {
					GameAI.PutPiece(_gameMaster, cmd => {
						placeCommand = cmd;
					});
				}
			}
			// Without a command this frame, polling continues on the next one.
			if (!placeCommand.HasCommand) {
				return;
			}
			receivedCmd = true;
			HideThinking();
			PutOpponentPiece();
		}
		#endregion

		/// <summary>
		/// バトルメニューを有効にします。
		/// </summary>
		private void EnableMenu() {
			// Returns quietly when no EnemyUI instance of this type exists.
			EnemyUI mEnemyUI = EnemyUI.Instance as EnemyUI;
			if (mEnemyUI == null) return;
			mEnemyUI.EnableMenu();

			// ハンバーガーエリアタップ
			mEnemyUI.MenuHitArea.Tapped += new EventHandler<EventArgs>(OnTapMenuButtonHandler);
		}

		/// <summary>
		/// バトルメニューを無効にします。
		/// </summary>
		private void DisableMenu() {
			// The menu is only toggled in PvP, so in quest mode this leaves menu state and
			// handlers untouched.
			if (!ApplicationSettings.IsGameModePvP) return;
			EnemyUI mEnemyUI = EnemyUI.Instance as EnemyUI;
			if (mEnemyUI == null) return;
			mEnemyUI.DisableMenu();

			// ハンバーガーエリアタップ
			mEnemyUI.MenuHitArea.Tapped -= new EventHandler<EventArgs>(OnTapMenuButtonHandler);
		}

		/// <summary>
		/// 相手が駒を置く処理です。
		/// </summary>
		private static void HideThinking() {
			if (ThinkingDisplay.Instance != null) {
				ThinkingDisplay.Instance.Reset();
				ThinkingDisplay.Instance.RemoveFromDisplayList();
			}
		}

		private void PutOpponentPiece() {
			DisableMenu();
			CloseBattleMenu();

			IDeck _deck = _gameMaster.OpponentsDeck;
			// The command's UqId both looks up the card and marks the selected backstage slot.
			IBattleCard card = _deck.BackStage.GetCardByUqId(placeCommand.UqId);
			BackstagePresentation.EnemyBS.SelectedIndex = placeCommand.UqId;

			try {
				// イベント
				IEnumerator presentation = _gameMaster.PutPiece(_gameMaster.OpponentsRegion, card, placeCommand.Col, placeCommand.Row, TraverseContext.NORMAL);
				BackstagePresentation.EnemyBS.BattleUI.RemoveBackStagePiece(card.UqId);

				// The snapshot's state is PLAYERS_TURN in quest mode and OPPONENT_TURN otherwise.
				// It is recorded before the presentation starts.
				if (ApplicationSettings.IsGameModeQuest) {
					_snapshoot.RecordSnapshoot(State.PLAYERS_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
				} else {
					_snapshoot.RecordSnapshoot(State.OPPONENT_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
				}

				// The presentation runs as the turn task, so Disconnect can still stop it.
				StartPresentation(presentation);
			} catch (Exception e) {
				// A move that cannot be placed ends the battle with its error rather than waiting for
				// ever: receivedCmd is already set, so no later Update places anything.
				Disconnect(e.Message);
			}
		}

		/// <summary>
		/// 演出を開始する
		/// </summary>
		/// <param name="presentation">演出クラス</param>
		private void StartPresentation(IEnumerator presentation) {
			task = Routine2.Serial(
				presentation,
				CorrectHpBarView(),
				Routine2.Func(() => {
						// Runs only after the placement animation and HP bar correction have
						// finished.
						CloseBattleMenu();
						StopInteraction();
						NextState();
				})
			);
			UnityUtils.StartCoroutine(task);
		}

		#region タップイベント
		/// <summary>
		/// タップイベント：BattleUIメニュー
		/// </summary>
		private void OnTapMenuButtonHandler(object sender, EventArgs e) {
			SendMessage(new TouchScriptMessage(BattleUIEvent.TapMenuButton, this, sender, e));
		}
		#endregion

		/// <summary>
		/// BattleUIメニュー
		/// </summary>
		private void OnDownMenu() {
			// Ignores the request while the menu button is not accepting input.
			if (!((EnemyUI)EnemyUI.Instance).MenuBtn.mouseEnabled) {
				return;
			}

			StopAllInteraction();
			// The first callback moves to GIVEUP only in quest mode, so in PvP it changes nothing.
			// The second callback restores interaction when the menu is dismissed.
			_menuCntrl.Show(() => {
				if (ApplicationSettings.IsGameModeQuest) {
					ChangeState(State.GIVEUP);
				}
			}, BackToBattleView);
		}

		private void BackToBattleView() {
			StartInteraction();
		}

		/// <summary>
		/// 操作系を有効にします。
		/// </summary>
		private void StartInteraction() {
			if (ApplicationSettings.IsGameModePvP) {
				EnableMenu();
				ChatPresentation.EnabledAll();
			}

			// 駒の操作可能
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
		}


		/// <summary>
		/// 操作系を無効にします。＊キャラ詳細も消します(戦闘開始時の演出衝突回避)。
		/// </summary>
		private void StopAllInteraction() {
			// StopInteraction only turns off the menu; this also hides character details and turns
			// off piece interaction.
			StopInteraction();
			CharaDetailPresentation.Hide();
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
		}

		/// <summary>
		/// 操作系を無効にします。＊駒は触れます、キャラ詳細も消えません。
		/// </summary>
		private void StopInteraction() {
			DisableMenu();
		}


		/// <summary>
		/// ターン終了openダイアログの作成
		/// </summary>
		private void ShowPassDialog() {
			// Whatever the dialog result, the pass is applied and NextState then decides the next
			// state.
			MainBattleBridge.CreatePassDialog(string.Empty, "對手的回合PASS", delegate (IAlert sender, int result) {
				UnityUtils.StartCoroutine(Routine2.Serial(
					_gameMaster.Pass(TraverseContext.NORMAL),
					Routine2.Func(NextState)
				));
			});
		}

		#region 状態遷移関連
		/// <summary>
		/// 状態が変更します前に呼び出されます。
		/// </summary>
		public override void TearDown() {
			// Undoes the registration and back-key enabling done in Start, and the disconnect
			// subscription made in the constructor.
			TouchEventMediator.Instance.RemoveColleague(this);
			HideThinking();

			EnabledBackHardKey(false);
			CloseBattleMenu();
			UnSubscribePlayerDisconnect();
		}

		private void NextState() {
			// ターン終了判定
			if (_gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(_gameMaster.Battle.WaveID))) {
				ChangeState(State.END);
			} else {
				ChangeState(State.PLAYERS_TURN);
			}
		}
		#endregion
		#region ハードウェアのBackKeyイベントイベント
		// ハードウェアのBackKeyイベント
		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args) {
			// Ignored while an alert is showing. With no board controller the back key opens the
			// menu; otherwise it closes the menu and returns to the battle view.
			if (Alert.IsActive) {
				return;
			}
			if (_boardCntrl == null) {
				OnDownMenu();
				return;
			}
			CloseBattleMenu();
			BackToBattleView();
		}
		#endregion

		#region IColleague
		/// 受信するかのフラグ
		public bool Receivable {
			get { return true; }
		}

		/// メッセージを送信します。
		public void SendMessage(ITouchMessage message = null) {
			TouchEventMediator.Instance.Listen(message);
		}

		/// メッセージを受信します。
		public void Receive(ITouchMessage message) {
			// Menu taps open the battle menu; a Destroy event unregisters this state and detaches
			// the tap handler.
			if (message.TouchEvent == BattleUIEvent.TapMenuButton) {
				OnDownMenu();
			} else if (message.TouchEvent == BattleUIEvent.Destroy) {
				DestroyColleague();
			}
		}

		/// リスナーの削除
		public void DestroyColleague() {
			TouchEventMediator.Instance.RemoveColleague(this);
			EnemyUI mEnemyUI = EnemyUI.Instance as EnemyUI;
			if (mEnemyUI == null) return;
			mEnemyUI.MenuHitArea.Tapped -= new EventHandler<EventArgs>(OnTapMenuButtonHandler);
		}
		#endregion
	}
}
