/*
 * Runs the in-battle stamp chat. It is a lazily created singleton: when the battle allows opponent
 * stamps it places the enemy speech bubble, and in PvP it also builds the stamp palette, the open
 * button, the player bubble and a loop that receives stamps from the play server. Touches reach it
 * through TouchEventMediator as an IColleague, and Receive sends them to the open and close
 * handlers; the Receivable flag blocks reopening while the battle menu is in use. Opening and
 * closing share openCloseAnim, so a new animation stops the one still running. A stamp the player
 * sends is recorded, animated locally and forwarded as a CHAT command; an incoming CHAT command is
 * shown through ShowEnemyChat, which reads the stamp proxy that Initialize sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Views.Stamp;
using pumpkin.display;
using SimpleJSON;
using TouchScript.Gestures;
using UnityEngine;
using EvdeMex.App.ReversiD.Presentations;

namespace EvdeMex.App.ReversiD.Chat
{
    public class ChatPresentation : IColleague
    {
        private static ChatPresentation _instance;
        /// <summary>
        /// Built on first access; Destroy sets _instance back to null, so the next access builds a
        /// fresh object.
        /// </summary>
        public static ChatPresentation Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChatPresentation();
                }

                return _instance;
            }
        }

        private MovieClip openChatButton;
        protected static bool enabled = true;
        /// <summary>
        /// チャットを開いているのか
        /// </summary>
        public static bool IsChatOpened { get; private set; }
        /// <summary>
        /// Static so that DisabledAll, EnabledAll and the EnabledChatButton setter can reach it
        /// without an instance; it is assigned only in InitilizeForPvP.
        /// </summary>
        public static TapGesture ChatHitArea { get; private set; }
        private BattleKPI _battleKPI;
        private BattleRecords _battleRecords;
        private int currentTab = 0;

        private PvPPlayConnection playServer;
        /// <summary>
        /// 一時リスナ
        /// </summary>
        System.Collections.IEnumerator receiving;
        /// <summary>
        /// NPC chat setup and the IsChatOpened reset happen before the opponent-stamp check, so the
        /// early return only skips the bubble, the stamp proxy and the PvP setup.
        /// </summary>
        public void Initialize(GameMaster gameMaster)
        {
            NPCChatProxy.Initialize(IsNPCStampEnable(gameMaster), gameMaster);
            IsChatOpened = false;

            if (!IsOpponentStampEnable(gameMaster)) return;


            _battleKPI = gameMaster.BattleKPI;
            _battleRecords = gameMaster.BattleRecords;

            _stampProxy = BattleEnvironment.Instance.StampProxy;

            // 吹き出しを追加
            var enemyChatUI = ChatView.CreateEnemyChatView();
            // Centres the enemy bubble horizontally on the screen and puts it at the enemy UI's
            // vertical position.
            enemyChatUI.x = Screen.width / 2;
            enemyChatUI.y = ((DisplayObject)EnemyUI.Instance).y;
            EnemyChatAction.Initialize(enemyChatUI, (EnemyUI)EnemyUI.Instance, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_ENEMY_UI, "enemyGuide"));

            if (Common.Models.ApplicationSettings.IsGameModePvP)
            {
                InitilizeForPvP(gameMaster);
            }

        }

        /// <summary>
        /// Returns false during first play. Otherwise it returns true in PvP, or when the current
        /// wave's enemy stamp list is non-empty. For example, a non-PvP wave with an empty list
        /// gives false, and any exception from the wave lookup also gives false.
        /// </summary>
        private bool IsOpponentStampEnable(GameMaster gameMaster)
        {
            try
            {
                return !Common.Models.ApplicationSettings.IsGameModeFirstPlay &&
                    (Common.Models.ApplicationSettings.IsGameModePvP ||
                    BattleEnvironment.Instance.GetEnvByWaveId(gameMaster.Battle.WaveID).EnemyStampList.Count > 0);
            }
            catch (Exception)
            {
                // スタンプ利用可能waveのenemyStampListが存在せず例外が発生するため
                // ingameキャンペーンwave対策。本来あるべき姿ではない
                return false;
            }
        }

        private bool IsNPCStampEnable(GameMaster gameMaster)
        {
            try
            {
                // && binds tighter than ||, so this reads as (opponent is an NPC and not first
                // play) or (the wave has enemy stamps). A wave with stamps therefore enables NPC
                // stamps even during first play.
                return PvP.Instance.IsOpponentNPC && !Common.Models.ApplicationSettings.IsGameModeFirstPlay ||
                        BattleEnvironment.Instance.GetEnvByWaveId(gameMaster.Battle.WaveID).EnemyStampList.Count > 0;
            }
            catch (Exception)
            {
                // スタンプ利用可能waveのenemyStampListが存在せず例外が発生するため
                // ingameキャンペーンwave対策。本来あるべき姿ではない
                return false;
            }
        }

        private void InitilizeForPvP(GameMaster gameMaster)
        {
            // Registers with the mediator before anything else, so touch messages can reach
            // Receive.
            TouchEventMediator.Instance.AddColleague(this);

            // The first callback handles a picked stamp. It ignores a null stamp or an id the
            // proxy does not know; otherwise it starts the player's chat and the palette close in
            // parallel. The second callback only closes the palette.
            _stampSetView = new BattleStampSetView(
                (props, innerIStamp) =>
            {
                if (innerIStamp == null)
                {
                    return;
                }

                var stampModel = _stampProxy.GetStamp(innerIStamp.Id);
                if (stampModel == null)
                {
                    return;
                }

                UnityUtils.StartCoroutine(
                    Routine2.Parallel(
                        Chat((StampJsonVO)stampModel),
                        CloseUI()
                    ));

            },
                (unknown) =>
                {
                    UnityUtils.StartCoroutine(CloseUI());
                });

            _stampSetView.Update(_stampProxy.OwnerStampList, _stampProxy.PageNum, _stampProxy.MaxStampNum);

            openChatButton = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "ShowStampMenuButton");

            var parent = PlayerUI.Instance as DisplayObjectContainer;
            // The global point is 20 px in from the right edge and 367 units times fluidScale up
            // from the bottom; it is converted to PlayerUI's local space before use. For example,
            // on a 1080×1920 screen with scale 1 the global point is (1060, 1553).
            var global2Local = new Vector2(Screen.width - 20, Screen.height - 367 * UniSWFUtils.fluidScale);
            global2Local = parent.globalToLocal(global2Local);

            openChatButton.x = global2Local.x;
            openChatButton.y = global2Local.y;
            parent.addChildAt(openChatButton, 1);




            // The hit area is found by scene object name. If it is missing, setup throws here,
            // Receivable is never set true, and the receiver loop never starts.
            var chatHitArea = GameObject.Find("chatHitArea");
            if (chatHitArea == null)
            {
                throw new Exception("menu hit area's not found");
            }

            ChatHitArea = chatHitArea.GetComponent<TapGesture>();
            // A tap goes through TapHandler and the mediator back into Receive rather than
            // straight to OnOpenUI, so the Receivable flag can block it.
            ChatHitArea.Tapped += TapHandler;


            var playerChatUI = ChatView.CreatePlayersChatView();
            playerChatUI.x = Screen.width / 2;
            playerChatUI.y = ((DisplayObject)PlayerUI.Instance).y;
            PlayerChatAction.Initialize(playerChatUI, (PlayerUI)PlayerUI.Instance, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerGuide"));

            playServer = PvP.Instance.PlayServer;
            if (playServer != null)
            {
                // The handle is kept in receiving, and each finished ChatReceiver replaces it with
                // the next one. Receiving only starts when a play server exists.
                receiving = ChatReceiver();
                UnityUtils.StartCoroutine(receiving);
            }

            // Opening is allowed only once all of the PvP setup above has completed.
            this.Receivable = true;

        }

        /// <summary>
        /// Does nothing before the singleton exists; otherwise it clears the static flag and
        /// disables the palette hit area.
        /// </summary>
        public static void DisabledAll()
        {
            if (_instance != null)
            {
                enabled = false;
                EnabledChatButton = false;
            }
        }

        public static void EnabledAll()
        {
            if (_instance != null)
            {
                enabled = true;
                // The hit area comes back only if the stamp setting is on; otherwise it stays
                // disabled.
                if (MainBattleBridge.GetSettingStamp())
                {
                    EnabledChatButton = true;
                }
            }
        }

        /// <summary>
        /// Waits for the found action's WaitingTime, then shows the action's chat type string as an
        /// enemy stamp id. When no action matches, it returns an empty routine.
        /// </summary>
        public System.Collections.IEnumerator ShowNPCChat(GameMaster gameMaster)
        {
            var npcStamp = NPCChatProxy.Instance.FindAction(gameMaster);
            if (npcStamp != null)
            {
                return Routine2.Serial(
                    Routine2.Wait(npcStamp.NPCAction.WaitingTime),
                    ShowEnemyChat(npcStamp.ChatActionType.ToString())
                );
            }

            return Routine2.Empty();
        }

        void SendChat(string chatId)
        {
            // History is recorded before the server check, so NPC reactions can see player stamps
            // even when no play server exists.
            NPCChatProxy.Instance.SetPlayerChatHistory(chatId);

            if (playServer == null)
            {
                return;
            }

            var message = new JSONClass();
            message["chatId"] = chatId;
            // Success and error replies are both ignored; the send is fire-and-forget.
            playServer.Game(CommandType.CHAT, message,
            delegate() { }, delegate (string er) { });
        }

        void TapHandler(object sender, System.EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.OpeningChatPallet, this, sender, e));
        }

        /// <summary>
        /// Hides the open button, marks the palette open, disables its hit area, hides the
        /// character detail view and hooks the back key. It stops any running open or close
        /// animation before starting the open one, so the two never overlap.
        /// </summary>
        void OnOpenUI(ITouchMessage message)
        {
            if (_stampSetView == null)
            {
                return;
            }

            openChatButton.visible = false;
            IsChatOpened = true;
            EnabledChatButton = false;
            CharaDetailPresentation.Hide();

            this.EnabledBackHardKey(true);

            if (openCloseAnim != null)
            {
                this.openCloseAnim.Stop();
            }

            openCloseAnim = OpenUI();

            UnityUtils.StartCoroutine(openCloseAnim);
        }

        // 画面を閉じる処理(閉じる範囲が大きい)
        void OnCloseUI(ITouchMessage message)
        {
            if (_stampSetView == null)
            {
                return;
            }

            // スタンプビュー範囲内（≒ボタン範囲）をタップした時は対象外
            if (_stampSetView.hitTestMousePoint(false))
            {
                return;
            }
            else
            {
                this._CloseUI();
            }
        }

        // 画面を閉じる処理(閉じる範囲はスタンプビュー)
        void _CloseUI()
        {
            if (_stampSetView == null)
            {
                return;
            }

            if (openCloseAnim != null)
            {
                this.openCloseAnim.Stop();
            }

            openCloseAnim = CloseUI();

            UnityUtils.StartCoroutine(openCloseAnim);
        }

        /// <summary>
        /// Shared by the open and close paths and holds whichever animation was started last.
        /// </summary>
        private Routine2 openCloseAnim;

        Routine2 OpenUI()
        {
            // Plays the sound, shows the palette, turns off the particle overlay camera and shades
            // the stage to 0.1, all in parallel.
            return Routine2.Parallel(
                            Routine2.Func(() =>
                            {
                                AudioManager.PlayAudioEvent("sfx_sys006");
                            }),
                            ShowStampSetView(),
                            OverlayParticlesCamera.Enabled(false),
                            Overlay2DCamera.ShadeStage(0.1f)
                        );
        }


        /// <summary>
        /// The sound, the open flag, the back-key unhooking and the button state change happen when
        /// this method is called, not when the returned routine runs. In InitilizeForPvP, for
        /// example, they happen as the parallel routine is built.
        /// </summary>
        public Routine2 CloseUI()
        {
            AudioManager.PlayAudioEvent("sfx_sys006");

            IsChatOpened = false;
            this.EnabledBackHardKey(false);

            if (openChatButton != null)
            {
                // The open button and the hit area follow the stamp setting. Whatever that setting
                // is, the last step of the returned routine still enables the hit area after the
                // wait.
                this.SetStampEnable(MainBattleBridge.GetSettingStamp());
            }

            // Hides the palette, waits Routine2.Wait(1), then enables the hit area, one step after
            // another.
            return Routine2.Serial(
                                HideStampView(),
                                Routine2.Wait(1),
                                Routine.Func(() => EnabledChatButton = true)
                            );
        }

        public System.Collections.IEnumerator HideStampView()
        {
            // Reverses OpenUI's camera changes: it turns the particle camera back on and removes
            // the shading. The palette hide is skipped when the view is gone.
            return Routine2.Parallel(
                                OverlayParticlesCamera.Enabled(true),
                                Overlay2DCamera.ShadeStage(0),
                                this._stampSetView != null ? _stampSetView.Hide() : Routine2.Empty()
                            );
        }


        /// <summary>
        /// Write-only, and writes straight through to the static ChatHitArea.
        /// </summary>
        private static bool EnabledChatButton
        {
            set
            {
                ChatHitArea.enabled = value;
            }
        }

        #region スタンプ


        IEnumerator Chat(StampJsonVO stamp)
        {
            // The KPI count and the player chat record update when Chat is called; only the
            // animation and the send wait for the returned routine.
            if (_battleKPI != null)
            {
                _battleKPI.AddStampCount();
            }

            if (_battleRecords != null)
            {
                _battleRecords.SetPlayerChat(stamp.Id);
            }

            return Routine2.Parallel(
                PlayerChatAction.DoExec(stamp.Id, stamp.Action),
                Routine2.Func(() => SendChat(stamp.Id))
            );
        }

        /// <summary>
        /// 相手スタンプ受け取り
        /// </summary>
        /// <returns></returns>
        IEnumerator ChatReceiver()
        {
            string receivedChat = null;
            playServer.CheckPendingCommandOrListenOneShot(CommandType.CHAT, delegate (JSONNode mes)
            {
                receivedChat = mes["chatId"];
            }, Int32.MaxValue, null);

            while (receivedChat == null)
            {
                yield return null;
            }

            UnityUtils.StartCoroutine(ShowEnemyChat(receivedChat));

            receiving = ChatReceiver();
            UnityUtils.StartCoroutine(receiving);
        }

        private bool IsEnemyStampVisible
        {
            // Outside PvP enemy stamps are always shown; in PvP they follow the player's stamp
            // setting.
            get { return Common.Models.ApplicationSettings.IsGameModePvP ? MainBattleBridge.GetSettingStamp() : true; }
        }

        public System.Collections.IEnumerator ShowEnemyChat(string chatId)
        {
            // Returns an empty routine when stamps are hidden, the id is null or the proxy has no
            // such stamp. The opponent chat record is written at call time, before the returned
            // routine runs.
            if (!IsEnemyStampVisible || chatId == null)
            {
                return Routine2.Empty();
            }

            var stampModel = _stampProxy.GetStamp(chatId);
            if (stampModel == null)
            {
                return Routine2.Empty();
            }

            if (_battleRecords != null)
            {
                _battleRecords.SetOpponentChat(stampModel.Id);
            }

            // Plays the receive sound first, then runs the enemy bubble action after a 0.3 delay.
            return Routine2.Serial(
                    Routine2.Func(() =>
                        {
                            AudioManager.PlayAudioEvent("sfx_sys048");
                        }),
                        Routine2.Then(0.3f,
                            EnemyChatAction.DoExec(stampModel.Id, (stampModel as StampJsonVO).Action)
                        )
                );
        }

        public void Destroy()
        {
            // Clears the singleton, the proxy and the palette view; the tap handler and mediator
            // registration are removed in DestroyColleague.
            _instance = null;
            _stampProxy = null;
            if (_stampSetView != null)
            {
                _stampSetView.Destroy();
                _stampSetView = null;
            }
        }
        #endregion

        #region Stamp
        private StampProxy _stampProxy;
        private BattleStampSetView _stampSetView;

        /// <summary>
        /// Hooked when the palette opens and unhooked in CloseUI, so the back key only closes the
        /// palette while it is open. Nothing happens when the service does not exist.
        /// </summary>
        void EnabledBackHardKey(bool enabled)
        {
            if (HardKeyInputService.Instance == null)
                return;

            if (enabled)
                HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
            else
                HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
        }

        private void OnBackHardKeyEvent(System.Object sender, HardKeyBackEventArgs args)
        {
            // The back key does nothing while an alert is showing; otherwise the CloseUI method
            // group is handed to StartCoroutine.
            if (Alert.IsActive)
                return;
            UnityUtils.StartCoroutine(CloseUI);
        }

        public bool SetStampOpenButtonVisible
        {
            // Reads and writes the open button, which is created only in InitilizeForPvP.
            get { return openChatButton.visible; }
            set { openChatButton.visible = value; }
        }

        public void SetStampEnable(bool value)
        {
            // Keeps the button's visibility and the hit area's enabled state the same.
            SetStampOpenButtonVisible = value;
            ChatHitArea.enabled = value;
        }

        private System.Collections.IEnumerator ShowStampSetView()
        {
            // Puts the palette on the STAGE layer of the 2D overlay before its show animation
            // starts.
            Overlay2DCamera.AddToDisplayList(_stampSetView, true, Layer.STAGE);
            return _stampSetView.Show();
        }
        #endregion

        #region IColleague

        public void SendMessage(ITouchMessage message)
        {
            // Hands the message to the mediator, which passes it to its colleagues, this one
            // included.
            TouchEventMediator.Instance.Listen(message);
        }

        public bool Receivable { get; private set; }

        public void Receive(ITouchMessage message)
        {
            // Opening happens only while Receivable is true. TapMenuButton closes an open palette
            // and sets Receivable false; FinishOpeningChatPallet or CloseMenuPallet sets it back
            // to true.
            if (message.TouchEvent == BattleUIEvent.OpeningChatPallet && Receivable)
            {
                OnOpenUI(message);
            }
            else if (message.TouchEvent == BattleUIEvent.FinishOpeningChatPallet)
            {
                Receivable = true;
            }
            else if (message.TouchEvent == BattleUIEvent.ClosingChatPallet)
            {
                OnCloseUI(message);
            }
            else if (message.TouchEvent == BattleUIEvent.CloseMenuPallet)
            {
                Receivable = true;
            }
            else if (message.TouchEvent == BattleUIEvent.TapMenuButton)
            {
                if (IsChatOpened)
                {
                    OnCloseUI(message);
                }
                Receivable = false;
            }
            else if (message.TouchEvent == BattleUIEvent.TapStampToggleButton)
            {
                // The toggle message's colleague is taken as a ToggleBtn, and its value drives
                // both the button and the hit area.
                var toggleBtn = message.Colleague as ToggleBtn;
                this.SetStampEnable(toggleBtn.Value);
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }
        }

        public void DestroyColleague()
        {
            // Leaves the mediator, disables the hit area, destroys the palette and detaches
            // TapHandler, undoing InitilizeForPvP's registrations.
            TouchEventMediator.Instance.RemoveColleague(this);
            EnabledChatButton = false;
            if (_stampSetView != null)
            {
                _stampSetView.Destroy();
                _stampSetView = null;
            }
            ChatHitArea.Tapped -= TapHandler;
        }

        #endregion
    }
}
