/*
 * Runs a battle as a state machine whose current state is held in one static field shared by every
 * state. ChangeState tears down the current state, builds the state for the requested type with
 * the same main object and snapshot, and starts it. The base Start, Update, DrawMockGUI and
 * TearDown forward to that current state whenever they are called on another instance. The board
 * controller and battle menu are also static, so every state shares them until Destroy clears them
 * together with the current state. The base class also holds helpers its states share: boss lines,
 * PvP disconnect handling, the back key, HP bar correction and boss card lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Services;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Controlers;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Logger;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Stages;
using EvdeMex.App.ReversiD.Utils;
using static EvdeMex.App.ReversiD.Battles.Presentations.BackstagePresentation;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Battles.Models
{
	public class BattleState : IBattleState
	{
		protected GameMaster _gameMaster;

		protected BattleMain _main;

		protected BattleSnapShoot _snapshoot;

		/// <summary>
		/// The one running state; CurrentState returns it, and any BattleState instance forwards
		/// its lifecycle calls to it.
		/// </summary>
		private static BattleState state;

		protected static GameBoardControler _boardCntrl;

		protected static BattleMenuController _menuCntrl;

		public BattleState(BattleMain main, BattleSnapShoot snapshoot = null)
		{
			_main = main;
			_gameMaster = _main.GameMaster;
			// A battle started from the beginning records its own snapshots (for the recovery of
			// an interrupted battle) from the first state on.
			_snapshoot = snapshoot ?? new BattleSnapShoot(ApplicationSettings.GameMode);
		}

		/// <summary>
		/// Clears the shared controllers and the current state, so the next ChangeState starts
		/// without tearing down a previous state.
		/// </summary>
		public static void Destroy()
		{
			DestroyBoardCntrl();
			DestroyBattleMenu();
			state = null;
		}

		/// <summary>
		/// Builds the board under a disabled main camera and re-enables the camera afterwards; the
		/// stage routine is returned for the caller to run, not started here.
		/// </summary>
		public IEnumerator CreateBasicViewAndController()
		{
			Camera mainCamrera = Camera.main;
			mainCamrera.enabled = false;
			// Read before Initialize, so only the call that first initializes the world builds the
			// stage.
			bool createsStage = !WorldScene.IsInitialized;
			WorldScene.Initialize();
			GameBoardFactory.CreateGameBoard(WorldScene.World.transform);
			_boardCntrl = new GameBoardControler(_main.GameMaster, GameBoardView.Instance);
			_boardCntrl.Initialize();
			mainCamrera.enabled = true;
			if (createsStage)
			{
				int waveID = _main.GameMaster.Battle.WaveID;
				int tryCount = _main.GameMaster.Battle.TryCount;
				// A first try only builds the stage; from the second try on (TryCount 2 or more)
				// the UI is also reset after the stage is built.
				return Routine.Serial(new IEnumerator[2]
				{
					StageFactory.CreateStage(BattleEnvironment.Instance.GetEnvByWaveId(waveID).StageAssetId, ApplicationSettings.IsGameModeFirstPlay),
					(tryCount <= 1) ? Routine.Empty() : Routine.Func(UIPresentation.Reset)
				});
			}
			return Routine.Empty();
		}

		public static void DestroyBoardCntrl()
		{
			if (_boardCntrl != null)
			{
				_boardCntrl.Destroy();
			}
			_boardCntrl = null;
		}

		public static BattleState CurrentState
		{
			get
			{
				return state;
			}
		}

		protected bool IsRecovering
		{
			get
			{
				return _snapshoot != null && _snapshoot.IsRecovering;
			}
		}

		/// <summary>
		/// Every new state gets this instance's main object and snapshot, so recovery data carries
		/// from one state to the next.
		/// </summary>
		public void ChangeState(State stateType)
		{
			// The outgoing state is torn down before its replacement is built and started.
			if (BattleState.state != null)
			{
				BattleState.state.TearDown();
			}
			switch (stateType)
			{
			case State.START_UP:
				BattleState.state = new StartupState(_main, _snapshoot);
				break;
			case State.SETUP:
				BattleState.state = new BattleSetupState(_main, _snapshoot);
				break;
			// Normal and PvP turns share a state class, so both enum values map to the same type.
			case State.PLAYERS_TURN:
			case State.PVP_PLAYERS_TURN:
				BattleState.state = new PlayersTurnState(_main, _snapshoot);
				break;
			case State.OPPONENT_TURN:
			case State.PVP_OPPONENTS_TURN:
				BattleState.state = new OpponentsTurnState(_main, _snapshoot);
				break;
			case State.END:
				BattleState.state = new BattleEndState(_main, _snapshoot);
				break;
			case State.GIVEUP:
				BattleState.state = new GiveupState(_main, _snapshoot);
				break;
			case State.START_PvP:
				BattleState.state = new PvPState(_main, _snapshoot);
				break;
			case State.START_QUEST:
				BattleState.state = new QuestState(_main, _snapshoot);
				break;
			}
			BattleState.state.Start();
		}

		public virtual void Start()
		{
			if (state != this)
			{
				state.Start();
			}
		}

		public virtual void Update()
		{
			if (state != this)
			{
				state.Update();
			}
		}

		public virtual void DrawMockGUI()
		{
			if (state != this)
			{
				state.DrawMockGUI();
			}
		}

		public virtual void TearDown()
		{
			if (state != this)
			{
				state.TearDown();
			}
		}

		/// <summary>
		/// Plays the boss's opening lines. In first-play mode it plays only on turn 11, in other
		/// modes only on turn 1 or earlier, never in PvP, and not at all when the boss has no
		/// lines.
		/// </summary>
		protected virtual IEnumerator BossSerif()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				if (_gameMaster.TurnCount != 11)
				{
					return Routine2.Empty();
				}
			}
			else
			{
				if (_gameMaster.TurnCount > 1)
				{
					return Routine2.Empty();
				}
			}
			if (ApplicationSettings.IsGameModePvP)
			{
				return Routine2.Empty();
			}
			Serif[] serifs = BattleEnvironment.Instance.BossSerif.GetSerifBefore();
			if (serifs.Length == 0)
			{
				return Routine2.Empty();
			}
			EnemyBalloon balloon = EnemyBalloon.Create();
			// Input interaction is switched on before the balloon shows and off again before the
			// balloon is disposed.
			return Routine2.Serial(new IEnumerator[4]
			{
				Routine2.Func(delegate
				{
					balloon.visible = true;
					UniSWFUtils.StartInteraction();
				}),
				Routine2.Parallel(new IEnumerator[2]
				{
					ApplicationSettings.IsGameModeFirstPlay ? Routine2.Func(delegate
					{
						AudioManager.PlayAudioEvent("sfx_btl1000");
					}) : Routine2.Empty(),
					Routine2.Serial(serifs.Select((Serif serif) => Routine2.Parallel(new IEnumerator[4]
					{
						balloon.AddBalloon(new List<string>(serif.Value.Split('\n'))),
						Routine2.Lazy(() => BossAction.DoExec(serif.Action)),
						balloon.ShowNext(),
						balloon.WaitTap()
					})).Cast<IEnumerator>())
				}),
				Routine2.Func(UniSWFUtils.StopInteraction),
				balloon.Dispose()
			});
		}

		protected virtual void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e)
		{
			Disconnect(e.Message);
		}

		protected void SubscribePlayerDisconnect()
		{
			if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
			}
		}

		protected void UnSubscribePlayerDisconnect()
		{
			if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
		}

		/// <summary>
		/// Acts only when called on the current state, so a state that has already been replaced
		/// ignores a late disconnect event.
		/// </summary>
		internal virtual void Disconnect(string message = null)
		{
			if (!(CurrentState != this))
			{
				MainBattleBridge.SetBattleToMain(Content.BATTLE_TOP);
				// A missing GameMaster is replaced with a new one before the switch to the END
				// state.
				if (_main.GameMaster == null)
				{
					_main.GameMaster = new GameMaster();
				}
				// Falls back to a built-in disconnect text when the event gives no message; the
				// error is registered before the switch to the END state.
				string msg = string.IsNullOrEmpty(message) ? "連線已經切斷。\n(請在通訊良好的地方進行遊玩)" : message;
				BattleErrorRegistory.RegisterError(new Exception(msg));
				UnSubscribePlayerDisconnect();
				PvP.Instance.Destroy();
				BattleTransition.Instance.ResetStatus();
				UniSWFUtils.StartInteraction();
				ChangeState(State.END);
			}
		}

		/// <summary>
		/// Creates the menu only once; later calls keep the existing controller.
		/// </summary>
		protected static void BuildBattleMenu(IBattleEnv env)
		{
			if (_menuCntrl == null)
			{
				_menuCntrl = BattleMenuController.Create(env);
			}
		}

		protected static void DestroyBattleMenu()
		{
			if (_menuCntrl != null)
			{
				_menuCntrl.Destroy();
			}
			_menuCntrl = null;
		}

		/// <summary>
		/// Without a menu, the back-key handler is unregistered directly; otherwise the menu's own
		/// Close is used.
		/// </summary>
		protected void CloseBattleMenu()
		{
			if (_menuCntrl == null)
			{
				EnabledBackHardKey(false);
			}
			else
			{
				_menuCntrl.Close(false);
			}
		}

		protected virtual void EnabledBackHardKey(bool enabled)
		{
			if (!(HardKeyInputService.Instance == null))
			{
				if (enabled)
				{
					HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
				}
				else
				{
					HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
				}
			}
		}

		/// <summary>
		/// Ignored while an alert is showing; otherwise the handler unregisters itself, so the back
		/// key acts once per registration.
		/// </summary>
		protected virtual void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!Alert.IsActive)
			{
				EnabledBackHardKey(false);
			}
		}

		/// <summary>
		/// Snaps both HP bars to the decks' current HP without animation, skipping a bar that is
		/// absent or already matches; it ends without yielding.
		/// </summary>
		protected IEnumerator CorrectHpBarView()
		{
			if (_gameMaster == null)
			{
				yield break;
			}
			if (PlayerUI.Instance != null)
			{
				int diff = Mathf.Abs(_gameMaster.PlayersDeck.CurrentHP - PlayerUI.Instance.Hpbar.Current);
				if (diff != 0)
				{
					PlayerUI.Instance.Hpbar.Update_WithoutAnim(_gameMaster.PlayersDeck.CurrentHP);
				}
			}
			if (EnemyUI.Instance != null)
			{
				int diff2 = Mathf.Abs(_gameMaster.OpponentsDeck.CurrentHP - EnemyUI.Instance.Hpbar.Current);
				if (diff2 != 0)
				{
					EnemyUI.Instance.Hpbar.Update_WithoutAnim(_gameMaster.OpponentsDeck.CurrentHP);
				}
			}
		}

		/// <summary>
		/// A boss image index of 0 means the leader card; any other index selects that card from
		/// the opponent's deck.
		/// </summary>
		protected IBattleCard GetBossCard()
		{
			IDeck opponentsDeck = _gameMaster.OpponentsDeck;
			int bossImageIndex = BattleEnvironment.Instance.GetBossImageIndex(_gameMaster.Battle.WaveID);
			bool isLeaderImageIndex = bossImageIndex == 0;
			return (!isLeaderImageIndex) ? opponentsDeck.GetCardByIndex(bossImageIndex) : opponentsDeck.Leader;
		}
	}
}
