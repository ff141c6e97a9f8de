/*
 * Drives one battle scene from load to teardown. Awake sets the frame rate and anti-aliasing and
 * builds a Zenject container from BattleInstaller. It also either marks an NPC opponent offline or
 * subscribes to disconnect events. Start frees memory, then does one of three things: hands off to
 * BattleRecovery, resumes a stored PvP snapshot at END, or creates a BattleState at START_UP.
 * Update forwards each frame to that state. GameStart resolves a GameMaster and sets up decks for
 * the current wave, while the StartRecovery overloads restore environment, rewards and atlases
 * from a snapshot before choosing a start state. OnDestroy tears down the static helpers the
 * battle used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Stages;
using EvdeMex.App.ReversiD.Presentations;
using TouchScript.Layers;
using TouchScript;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Battles.Services;
using Zenject;

namespace EvdeMex.App.ReversiD.Battles
{
    public class BattleMain : MonoBehaviour
    {
        public GameMaster GameMaster { get; set; }

        /// <summary>
        /// Player HP stored by Reset just before the GameMaster is destroyed. GameStart carries it
        /// into the next wave when the battle allows HP recovery, and a value of 0 turns that off.
        /// </summary>
        int prevHP;

        public GameObject OtherCam { get; private set; }

        /// <summary>
        /// Static. Start finds it on the TouchScript object and leaves it disabled, and OnDestroy
        /// sets it back to null.
        /// </summary>
        public static FullscreenLayer FullscreenLayer { get; private set; }

        /// <summary>
        /// Mirrors the last OnApplicationPause flag, so it is true while the app is in the
        /// background.
        /// </summary>
        public static bool IsBackgroundApp { get; private set; }

        /// <summary>
        /// Start consumes this once by nulling it before use, so a later scene load does not resume
        /// the same PvP battle again. OnDestroy clears it as well.
        /// </summary>
        public static BattleSnapShoot PvPSnapShoot { get; set; }

        /// <summary>
        /// Set only by the disconnect handler below; nothing here sets it back to false.
        /// </summary>
        public bool IsPlayerOffline { get; private set; }
        /// <summary>
        /// Already true from Awake when the opponent is an NPC; otherwise only the opponent
        /// disconnect handler sets it.
        /// </summary>
        public bool IsOpponentOffline { get; private set; }

        private DiContainer _DiContainer;
        public DiContainer DiContainer
        {
            get { return _DiContainer; }
        }

        /// <summary>
        /// Null until a start method creates it, and Update does nothing while it is null, such as
        /// during the asset-unload yield in Start.
        /// </summary>
        [SerializeField]
        private BattleState state;

        public static readonly string BOSS_UID = "BOSS";
        void Awake()
        {
			FPSManager.ChangeFPS (EvdeMex.App.ReversiD.Presentations.FPS.LOW);

            // Anti-aliasing goes to 4 samples on every platform except iOS, and OnDestroy resets
            // it to 0 under the same check.
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                QualitySettings.antiAliasing = 4;
            }

            this.OtherCam = GameObject.Find("OtherCam");

            _DiContainer = new DiContainer();

            // Installerの生成、関連付け
            _DiContainer.Install<BattleInstaller>();

            // NPC opponents are flagged offline at once instead of subscribing. For other
            // opponents the handlers added here are removed by UnListenOfflineEvent in OnDestroy.
            if (PvP.Instance.IsOpponentNPC)
            {
                IsOpponentOffline = true;
            }
        else
            {
                this.ListenOfflineEvent();
            }
        }
		/// <summary>
		/// Runs as a coroutine so the unused-asset unload can finish before the garbage collection
		/// passes.
		/// </summary>
		IEnumerator Start()
		{
			BitmapFontMCPool.Instance.ClearAll();
			yield return STResources.UnloadUnusedAssets ();

			System.GC.Collect();

			// Collect, wait for finalizers, then collect again, so objects released by finalizers
			// are reclaimed in the second pass.
			System.GC.WaitForPendingFinalizers ();
			System.GC.Collect();

			UniSWFUtils.Initialize(string.Empty);
			BattleEmbededResourceLoader.Initialize ();
            FullscreenLayer = GameObject.Find("TouchScript").GetComponent<FullscreenLayer>();
            FullscreenLayer.enabled = false;

            BattleAnimationScheduler.Initialize();

            BattleKPI.ClearBattleKPIs();

            // A pending recovery quest takes over fully. Start ends here without creating a state,
            // leaving BattleRecovery to continue the battle.
            if (BattleRecovery.IsRequiredRecoveryQuest)
            {
                ApplicationUtils.RemoveIndicator();

                BattleTransition.Instance.ResetStatus();

				BattleRecovery.RecoveryQuest (this, true);
				yield break;
			}

			// PvP戦は前の状態から再開する
			if (ApplicationSettings.IsGameModePvP && PvPSnapShoot != null)
			{
				// Resuming at END puts the PvP battle straight into its end phase, using the
				// GameMaster stored in the snapshot.
				BattleSnapShoot snapshoot = PvPSnapShoot;
				PvPSnapShoot = null;
				snapshoot.Mode = SnapShootMode.RECOVERY;
				snapshoot.StartAt = State.END;
				this.GameMaster = snapshoot.GameMaster;

				//バトル状態にする
				MainBattleBridge.SetBattleToMain(Content.BATTLE_TOP);

				StartFromEndState(snapshoot);
			}
			else
			{
				StartFromBegin();
			}
		}

		/// <summary>
		/// Both starters replace the state object, so any earlier BattleState is dropped. The
		/// snapshot is null for a fresh battle.
		/// </summary>
		private void StartFromBegin(BattleSnapShoot snapshoot = null)
		{
            this.state = new BattleState(this, snapshoot);
            this.state.ChangeState(State.START_UP);
        }

        private void StartFromEndState(BattleSnapShoot snapshoot = null)
        {
            this.state = new BattleState(this, snapshoot);
            this.state.ChangeState(State.END);
        }

        /// <summary>
        /// マップ表示のための画面構成へ変更
        /// </summary>
        private void SetBattleToMain()
        {
			// Event battles switch the main UI to the event top screen; all others go to the
			// normal battle top.
			var content = BattleEnvironment.Instance.IsEvent ? Content.BATTLE_EVENT_TOP : Content.BATTLE_TOP;
			MainBattleBridge.SetBattleToMain(content);
        }

        void Update()
        {
            if (this.state != null)
            {
                this.state.Update();
            }
        }

        /// <summary>
        /// Reset runs while GameMaster is still set, so it can store HP and destroy it before the
        /// container bindings are removed.
        /// </summary>
        void OnDestroy()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                QualitySettings.antiAliasing = 0;
            }

            BattleAudioBank.UnoadAll();
            PlayerUI.Dispose();
            EnemyUI.Destroy();
            BattleObjectPool.Destroy();
			WorldScene.DestroyWorld();
			TurnStartDisplay.Destroy ();
			BackstagePresentation.Destroy ();
			CharaDetailPresentation.DestroyAll ();
            BossAction.Destroy();
			PlayerAction.Destroy ();
			SkillDisplayPresentation.Destroy();
			SkillDisplayPresentation.UnloadAllSkillNames();
			SkillPresentation.Destroy ();
			ComboablePresentation.Dispose ();
            LightsManager.Destroy();
            SummonPresentation.Reset();
            PieceAtlas.DestroyAtlases();
			ParticleManager.Destroy ();
			Blink.DestroyEngine ();
			BitmapFontMCPool.Instance.ClearAll();
			BattleWarmup.Destroy();
			PenetrateEffect.Destroy ();
            SubTotalDMGDisplayFactory.Reset();

            // The touch mediators may not exist at this point, hence the null checks.
            if (TouchEventMediator.Instance != null)
            {
                TouchEventMediator.Instance.Destroy();
            }

            if (BattleEndTouchEventMediator.Instance != null)
            {
                BattleEndTouchEventMediator.Instance.Destroy();
            }

			NetworkReachabilityChecker.Destroy ();
			PieceAtlasTable.Destroy ();
            this.Reset();
			this._DiContainer.UnbindAll ();
			this.GameMaster = null;
            FullscreenLayer = null;

            PvPSnapShoot = null;

			BattleEnvironment.Destroy ();
			RewardRegistry.Destroy ();
			DeckRegistry.Instance.Destroy ();
            PvP.Instance.Destroy();
            BattleState.Destroy();
            MainBattleBridge.ClearAll();
			BattleEmbededResourceLoader.ClearAll ();
			SpecialCellLoader.ClearAll ();

			BattleTransition.Instance.ResetStatus ();
			BattleErrorRegistory.Reset ();
			SilverBulletRegistry.Reset ();
            UniSWFUtils.ClearAll();
            // Unsubscribes under the same PvP and play-server checks that ListenOfflineEvent used
            // to subscribe.
            this.UnListenOfflineEvent();
			UnityUtils.StopCoroutineAll ();
        }

		void OnApplicationPause(bool pauseStatus)
		{
			BattleMain.IsBackgroundApp = pauseStatus;
			ApplicationUtils.Resume (pauseStatus);
			// The same flag suspends or resumes PvP along with the app.
			PvP.Instance.Suspend(pauseStatus);
		}

		void OnApplicationQuit()
		{
			PvP.Instance.Destroy ();
		}

		/// <summary>
		/// Destroys the board controller and the current GameMaster, first copying the player
		/// deck's current HP into prevHP. With no GameMaster, prevHP keeps its old value.
		/// </summary>
		public void Reset()
		{
            BattleState.DestroyBoardCntrl();

            if (this.GameMaster != null)
            {
                if (this.GameMaster.PlayersDeck != null)
                {
                    this.prevHP = this.GameMaster.PlayersDeck.CurrentHP;
                }

                this.GameMaster.Destroy();
            }

            this.GameMaster = null;
        }

        /// <summary>
        /// Builds a new battle: resolve GameMaster from the container, take both decks by wave ID,
        /// apply carried HP, and remove board-preset characters from the opponent deck. It then
        /// initializes GameMaster with the wave's board ID and prepares the summon cache, font
        /// cache and voices.
        /// </summary>
        public void GameStart()
        {
            BattleErrorRegistory.Reset();
			this.GameMaster = this._DiContainer.Resolve<GameMaster>();
            int waveId = this.GameMaster.Battle.WaveID;
            IDeck playerDeck = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, waveId);
            // 前の戦闘でHPが回復できる戦闘の場合は、前のウェーブで使用したデッキを使用する
            if (this.GameMaster.Battle.ReqRecoverHP && this.prevHP > 0)
            {
                // Carried HP is capped at the deck's full HP. For example, prevHP 1200 with
                // OriginalTotalHP 1000 gives 1000, while prevHP 400 stays 400.
                playerDeck.CurrentHP = Mathf.Min(this.prevHP, playerDeck.OriginalTotalHP);
            }

            // 敵デッキは選択せずにWaveIdに応じたデッキを使用する
            IDeck opponentDeck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, waveId);

			var battleEnv = BattleEnvironment.Instance;

			var boardId = battleEnv.GetEnvByWaveId(waveId).BoardId;

			var presetCardIndexes = GameMaster.Board.PresetCharacterIndexes(boardId);

			// Characters already preset on the board are removed by index from the opponent deck,
			// which is fetched again by the same wave ID first.
			if (presetCardIndexes.Length > 0)
			{
				opponentDeck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, waveId);
				opponentDeck.RemovePresetCards(presetCardIndexes);
			}

			this.GameMaster.Initialize(
				playerDeck,
				opponentDeck,
				boardId);

            // Both caches are indexed by wave ID in the registry's per-wave deck lists.
            this.GameMaster.SummonsRegistory.BuildSummonCache(
                DeckRegistry.Instance.PlayersDecks[waveId],
                DeckRegistry.Instance.EnemysDecks[waveId]);            

            // 敵キャラ + プレイヤーキャラでFontCacheを作成しておく
            BattleWarmup.CreateFontCache(this.GameMaster);

            BattleVoice.Initialize();
    }
        
        /// <summary>
        /// 戦闘再開用のGameStart
        /// </summary>
        /// <param name="gameMaster"></param>
        public void GameStart(GameMaster gameMaster)
        {
            BattleErrorRegistory.Reset();
            this.GameMaster = gameMaster;            
            BattleVoice.Initialize();
        }

        /// <summary>
        /// 戦闘再開用の画面再構築 
        /// </summary>
        /// <param name="gameMaster"></param>
        /// <param name="snapshoot"></param>
        public void StartRecovery(GameMaster gameMaster, BattleSnapShoot snapshoot)
        {
			BattleEnvironment.Recovery(snapshoot.BattleEnv);
			this._DiContainer.Rebind<IBattleEnv>()
				.FromInstance(BattleEnvironment.Instance)
				.AsCached();
			RewardRegistry.Recovry(snapshoot.RewardRegistry);
			PieceAtlasTable.Recovery(snapshoot.PieceAtlasTable);

			this.GameStart(gameMaster);
			this.SetBattleToMain();

			if(snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP)
			{
				this.StartFromEndState(snapshoot);
			}
			else if (gameMaster.CheckEndOfGame())
            {
                this.StartFromEndState(snapshoot);
            }
            else
            {
                this.StartFromBegin(snapshoot);
            }
        }

		/// <summary>
		/// （単発ステージ）からの再開用の画面再構築
		/// </summary>
		public void StartRecovery(BattleSnapShoot snapshoot)
		{
			// For a snapshot taken during a multi-battle stage, it moves on to the next battle and
			// stores current HP so that wave's GameStart can carry it over.
			if(snapshoot.IsStartupOnMultipleBattleStage)
			{
				snapshoot.GameMaster.Battle.NextBattle();
				this.prevHP = snapshoot.GameMaster.PlayersDeck.CurrentHP;
			}

			BattleEnvironment.Recovery (snapshoot.BattleEnv);
			this._DiContainer.Rebind<IBattleEnv>()
				.FromInstance(BattleEnvironment.Instance)
				.AsCached();
			RewardRegistry.Recovry(snapshoot.RewardRegistry);
			PieceAtlasTable.Recovery(snapshoot.PieceAtlasTable);
			this.SetBattleToMain();

			this.StartFromBegin(snapshoot);
		}

        #region offline　player or opponent

        private void ListenOfflineEvent()
        {
            // Only PvP battles with a play server subscribe; the same condition guards
            // unsubscribing.
            if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
            {
                PvP.Instance.PlayServer.DisconnectPlayerHandler += this.OnDisconnectPlayer;
                PvP.Instance.PlayServer.DisconnectOpponentHandler += this.OnDisconnectOpponent;
            }
        }

        public void UnListenOfflineEvent()
        {
            if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
            {
                PvP.Instance.PlayServer.DisconnectPlayerHandler -= this.OnDisconnectPlayer;
                PvP.Instance.PlayServer.DisconnectOpponentHandler -= this.OnDisconnectOpponent;
            }
        }

        protected virtual void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e)
        {
            // Stays true for the rest of this component's life.
            this.IsPlayerOffline = true;
        }

        protected virtual void OnDisconnectOpponent(object sender, DisconnectOpponentEventArgs e)
        {
            this.IsOpponentOffline = true;
        }
        #endregion offline　player or opponent
    }
}
