/*
 * Shows the give-up confirmation during a battle and acts on the player's choice. Start disables
 * every piece, loads the give-up UI bundles, then slides both players' UI out while the
 * confirmation view is shown. Tapping retry, or pressing the back key, reverts the give-up, slides
 * the UI back in and returns to the player's turn. Tapping give-up records both decks' HP and the
 * turn count as a give-up result and moves to the END state.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using static EvdeMex.App.ReversiD.Battles.Presentations.BackstagePresentation;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Services;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;

namespace EvdeMex.App.ReversiD.Battles.Models
{
	public class GiveupState : BattleState, IBattleState
	{
		private BattleClearView giveupView;

		public GiveupState(BattleMain main, BattleSnapShoot recoveryInfo = null)
			: base(main, recoveryInfo)
		{
		}

		public override void Start()
		{
			UniSWFUtils.StartInteraction();
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
			CharaDetailPresentation.Hide();
			UnityUtils.StartCoroutine(Routine.Serial(BattleWarmup.InitializeSwfBundles_BattleGiveup(), ShowGiveUpView()));
		}

		/// <summary>
		/// After a confirmed give-up the view stays on the display list for the END state; in every
		/// other case it is removed here.
		/// </summary>
		public override void TearDown()
		{
			if (_gameMaster.Battle.Result != BattleResult.GIVEUP)
			{
				UniSWFUtils.RemoveFromDisplayList(giveupView);
			}
			UniSWFUtils.StopInteraction();
			EnabledBackHardKey(false);
		}

		private IEnumerator ShowGiveUpView()
		{
			// Starts empty; the first serial step adds the view's show-and-wait sequence to it, so
			// that sequence runs alongside the UI slide-out.
			Routine lazy = Routine.Parallel();
			return Routine.Serial(Routine.Func(delegate
			{
				IBattleEnv e = BattleEnvironment.Instance;
				RewardRegistry registry = RewardRegistry.Instance;
				giveupView = BattleClearView.Create(BattleResult.GIVEUP, true, e.IsEvent, registry.Rewards, registry.FstTmRewards, e.HaveChanceFirstPlayReward, registry.RankUpInfo, $"{e.AreaName} -{e.StageName}-");
				EnabledBackHardKey(true);
				lazy.Add(Routine.Serial(Routine2.Lazy(() => BattleBGM.PlayEndingSound(_gameMaster)), giveupView.Show(), WaitTapClearView(giveupView)));
			}), Routine.Parallel(UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, true), lazy));
		}

		private IEnumerator HideGiveupView()
		{
			return Routine.Parallel(Routine.Serial(UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT), Routine.Func(PlayerBS.CreateCursor)), Routine.Func(delegate
			{
				ChangeState(State.PLAYERS_TURN);
			}));
		}

		/// <summary>
		/// Polls once per frame until a tap on retry or give-up; taps on any other object keep the
		/// loop waiting.
		/// </summary>
		private IEnumerator WaitTapClearView(EventDispatcher view)
		{
			bool isCancel = false;
			bool waiting = true;
			view.addEventListener(MouseEvent.MOUSE_UP, delegate(CEvent e)
			{
				DisplayObject target = (DisplayObject)e.target;
				PlayTapSound(target.name);
				if (target.name == "btn_retry")
				{
					isCancel = true;
					waiting = false;
				}
				else if (target.name == "btn_giveup")
				{
					waiting = false;
				}
			});
			while (waiting)
			{
				yield return null;
			}
			// Listeners are removed and the jingle stopped before either outcome is handled.
			view.removeAllEventListeners(MouseEvent.MOUSE_UP);
			AudioUtils.StopJingle();
			if (isCancel)
			{
				BackToPlayersTurn();
				yield break;
			}
			_gameMaster.Battle.SetGiveUp(_gameMaster.PlayersDeck.CurrentHP, _gameMaster.OpponentsDeck.CurrentHP, _gameMaster.TurnCount);
			BattleState.CurrentState.ChangeState(State.END);
		}

		/// <summary>
		/// Switches back to the player's turn right away, in parallel with the UI slide-in and
		/// cursor creation, then re-enables the pieces and restarts the battle music.
		/// </summary>
		private void BackToPlayersTurn()
		{
			_gameMaster.Battle.RevertGiveUp();
			UnityUtils.StartCoroutine(HideGiveupView());
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
			UnityUtils.StartCoroutine(Routine2.Serial(new IEnumerator[1]
			{
				BattleBGM.PlayBattleBGM(_main.GameMaster)
			}));
		}

		private void PlayTapSound(string type = null)
		{
			// Only the retry and give-up buttons make a sound: the stage's click sound if set, or
			// a default.
			if (type == null || (!(type == "btn_giveup") && !(type == "btn_retry")))
			{
				return;
			}
			IBattleEnv instance = BattleEnvironment.Instance;
			string aid = string.IsNullOrEmpty(instance.StageSelectClickSE) ? "sfx_sys002" : instance.StageSelectClickSE;
			AudioManager.PlayAudioEvent(aid);
		}

		/// <summary>
		/// The back key counts as retry; base handling then unregisters the key unless an alert is
		/// showing.
		/// </summary>
		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			BackToPlayersTurn();
			base.OnBackHardKeyEvent(sender, args);
		}
	}
}
