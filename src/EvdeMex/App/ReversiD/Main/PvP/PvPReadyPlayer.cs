/*
 * Runs the setup steps of a player-versus-player match before the battle begins, for both the host
 * who sends an invite and the guest who receives one. It holds two connections: a live connection
 * that carries the invite and a play connection that carries room, accept and deck commands.
 * Callers drive the match by running the coroutines in a fixed order: authenticate, exchange the
 * invite, create or enter the room, accept, swap deck numbers and then fetch the decks. Each step
 * waits on flags or fields that callbacks and the other steps fill in. Failures go out through the
 * two error callbacks given to the constructor, and retries go through the shared error helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.PvP
{
    /// <summary>
    /// Every match field here belongs to the current play connection: InitPlay clears all of them
    /// each time that connection is replaced.
    /// </summary>
    public class PvPReadyPlayer
    {
        public PvPLiveConnection Live { get; private set; }
        public PvPPlayConnection Play { get; private set; }

        public string UserId { get; private set; }
        public string OpponentId { get; private set; }
        public bool IsOpponentNPC { get; private set; }
        public string RoomId { get; private set; }
        public string BoardId { get; private set; }
        public string PvPGroup { get; private set; }
        public PvPReadyType PvPType { get; private set; }
        public string PlayServer { get; private set; }
        public string OpponentDeckNo { get; private set; }
        public string OpponentTrialDeckId { get; private set; }
        public PvPBattleOpponentModel Opponent { get; private set; }
        public CardDeckModel OpponentDeck { get; private set; }
        public CardDeckModel OwnDeck { get; private set; }

        public bool IsHost { get; private set; }
        public bool WaitingConfirmAcceptAsGuest { get; private set; }
        public bool WaitingAcceptInviteAsHost { get; private set; }
        public bool ReadyStarted { get; private set; }
        public bool ReadyCompleted { get; private set; }
        /// <summary>
        /// These read the current connection objects, so they turn false again once LeaveLive or
        /// LeavePlay swaps in a new connection.
        /// </summary>
        public bool AuthedLive { get { return Live.AuthSucceed; } }
        public bool AuthedPlay { get { return Play.AuthSucceed; } }

        Action<APIError> mAPIErrorCallback;
        Action<PvPReadyStatus, string> mActionErrorCallback;
        PvPErrorHelper mErrorHelper;
        /// <summary>
        /// Set by the play connection's disconnect handler once SetWaitingDeckStates installs it.
        /// The deck-waiting coroutines read it to raise a socket error.
        /// </summary>
        bool mDisconnectedInWaitingDeck;

        // Host-Guest共用 ------------------------------------------------------------------

        public PvPReadyPlayer(Action<PvPReadyStatus, string> actionErrorCallback, Action<APIError> apiErrorCallback)
        {
            // The connection names come from the user id, so user 123 gets "Live_UserId_123" and
            // "Play_UserId_123". Later resets reuse the same names.
            UserId = UserManager.Instance.User.UserId.ToString();
            mActionErrorCallback = actionErrorCallback;
            mAPIErrorCallback = apiErrorCallback;
            mErrorHelper = new PvPErrorHelper(this);

            InitLive("Live_UserId_" + UserId);
            InitPlay("Play_UserId_" + UserId);
        }

        public void Destroy()
        {
            mErrorHelper.Destroy();
            LeaveLive();
            LeavePlay();
        }

        public void LeaveLive()
        {
            // Leaves the old live connection and puts a fresh one in its place under the same
            // name.
            InitLive(Live.Name);
        }

        public void LeavePlay(bool alreadyClosed = false, bool force = false)
        {
            // GameがあったらひとまずはGame側で切断する
            // The battle takes this connection over: the commands it already holds (the host's
            // PREPARING and STARTING, which may arrive before this player's main view closes) stay
            // for it, so nothing is unsubscribed here.
            if (!force && ReadyCompleted)
            {
                Play.OnDisconnectPlayer = null;
                return;
            }

            // Before the ready phase is complete, or when forced, this drops every subscription.
            // The connection is then replaced, and that also resets all match fields through
            // InitPlay.
            Play.UnSubscribeAll();
            InitPlay(Play.Name, alreadyClosed);
        }

        public void ResetRetry()
        {
            mErrorHelper.Reset();
        }

        // Host側 ------------------------------------------------------------------

        // 招待ボタン押下
        public bool StartInviteAsHost(PvPBattleOpponentModel opponent, PvPReadyType pvpType, string pvpGroup)
        {
            // A non-null PlayServer means a match is already being set up. InitPlay sets it back
            // to null, so a second invite is refused until the play connection has been reset.
            if (PlayServer != null) return false;
            IsHost = true;
            ReadyStarted = true;
            PvPType = pvpType;
            PvPGroup = pvpGroup;
            Opponent = opponent;
            OpponentId = opponent.UserId.ToString();
            IsOpponentNPC = opponent.IsNPC;
            // Setting PlayServer here is what lets WaitAuthPlay go past its first wait.
            PlayServer = opponent.PlayServer;
            return true;
        }

        public void SetOwnDeck(CardDeckModel deck)
        {
            OwnDeck = deck;
        }

        // 対戦相手の取得
        public IEnumerator RetrieveOpponent()
        {
            // Waiting stops when a non-null opponent arrives or the API reports an error. A null
            // result leaves this coroutine waiting with no end.
            bool wating = true;

            // The opponent is looked up by the id and NPC flag that StartInviteAsHost stored, so
            // that method must run first.
            var api = new PvPBattleOpponentAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, opponent) =>
            {
                Opponent = opponent;
                if (Opponent != null) wating = false;
            },
            (sender, apiError) =>
            {
                OnAPIError(apiError);
                wating = false;
            });
            api.Send(OpponentId, IsOpponentNPC);

            while (wating) yield return null;
        }

        // Guest側 ------------------------------------------------------------------

        public IEnumerator WaitAuthLiveAsGuest()
        {
            string error = null;
            // If the live connection is already authenticated, the coroutine ends at once without
            // connecting again.
            if (!AuthedLive)
            {
                string liveServer = UserManager.Instance.Session.LiveServer;
                string session = UserManager.Instance.Session.Session;
                bool matchable = true;
                int retryCount = 0;
                int strength = UserManager.Instance.User.Strength;
                // Connects as matchable, with a retry count of zero and the user's strength. The
                // callback only records the latest error text for the retry loop below.
                Live.Connect(liveServer, session, ulong.Parse(UserId), matchable, retryCount, strength, (errorMessage) =>
                {
                    error = errorMessage;
                });
            }
            else
            {
                yield break;
            }

            while (!AuthedLive)
            {
                // Each pass hands the last recorded error, which may still be null, to the error
                // helper's retry routine. On success the helper's retry state is cleared.
                yield return mErrorHelper.RetryAuthLive(error);
                if (AuthedLive)
                {
                    mErrorHelper.Reset();
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// 招待受付
        /// </summary>
        public IEnumerator WaitInviteAsGuest()
        {
            while (true)
            {
                // Waits for an invite on the live connection. While the socket reports an error or
                // a disconnect, a SOCKET_ERROR is raised on each frame and polling goes on.
                if (Live.InvitedFromHost) break;
                if (Live.IsError || Live.Disconnected)
                {
                    OnActionError(PvPReadyStatus.SOCKET_ERROR);
                }
                yield return null;
            }
            string hostUserId = Live.OpponentId.ToString();

            // 1. 先着の場合は即切断 & リターン
            // 2. 同着の場合はUserIdが大きい方
            //   a) 小さいUserIdの場合は切断 & リターン
            if (IsHost)
            {
                // While this player is also inviting: an invite from someone other than its own
                // target ends this coroutine with the player still host. An invite from its own
                // target decides by user id. For example, own id 200 against host 150 keeps this
                // player host and the coroutine never finishes, while own id 100 against host 150
                // falls through and becomes guest.
                if (hostUserId != OpponentId)
                {
                    yield break;
                }
                else if (hostUserId == OpponentId && ulong.Parse(UserId) > ulong.Parse(hostUserId))
                {
                    while (true) yield return null;
                }
            }

            // 切断
            LeavePlay();
            // The host's values are copied only after LeavePlay, because LeavePlay resets the play
            // connection and through InitPlay it clears these same fields. Copying them first
            // would wipe them out. An unknown match type string becomes PvPReadyType.UNKNOWN.
            OpponentId = hostUserId;
            BoardId = Live.BoardId;
            PvPGroup = Live.PvPGroup;
            PlayServer = Live.PlayServer;
            PvPType = AppModel.ParseEnum(Live.PvPType, PvPReadyType.UNKNOWN);
            RoomId = Live.RoomId;
            IsHost = false; // ここで Guestになる
        }

        /// <summary>
        /// PvP Play Server Auth
        /// </summary>
        public IEnumerator WaitAuthPlay()
        {
            // PlayServer is filled by StartInviteAsHost for a host or by WaitInviteAsGuest for a
            // guest, so this waits until one of those has run.
            while (PlayServer == null)
            {
                yield return null;
            }
            string error = null;
            string session = UserManager.Instance.Session.Session;
            ulong userId = ulong.Parse(UserId);
            // Connects to the play server with the session and the numeric user id. After that,
            // the loop retries through the error helper until authentication succeeds.
            Play.Connect(PlayServer, session, userId, (errorMessage) =>
            {
                error = errorMessage;
            });

            while (!AuthedPlay)
            {
                yield return mErrorHelper.RetryAuthPlay(error);
                if (AuthedPlay)
                {
                    mErrorHelper.Reset();
                    yield break;
                }
                yield return null;
            }
        }

        public IEnumerator WaitCreateRoomAsHost()
        {
            string error = null;
            // Creates the room aimed at the chosen opponent, using the match type name, the board
            // id and the group. BoardId may still be null unless DecideBoardIdAsHost was called
            // earlier.
            Play.CreateRoom(OpponentId.ToString(), PvPType.ToString(), BoardId, PvPGroup, null, (errorMessage) =>
            {
                error = errorMessage;
            });

            // Either the host being in the room or the opponent having come in counts as success.
            // On success the loop ends without another retry, and the room id is then copied from
            // the connection.
            while (!Play.EnteredRoomAsHost && !Play.ComeinOpponent)
            {
                yield return mErrorHelper.RetryCreateRoomAsHost(error);
                if (Play.EnteredRoomAsHost || Play.ComeinOpponent)
                {
                    mErrorHelper.Reset();
                }
                else
                {
                    yield return null;
                }
            }
            RoomId = Play.RoomId;
        }

        /// <summary>
        /// 招待承諾受付前にBoardIdを決めたいときは対応するAPI処理が終わった後で呼び出して
        /// BoardIdをセットする
        /// </summary>
        public void DecideBoardIdAsHost(string boardId)
        {
            BoardId = boardId;
        }

        /// <summary>
        /// 対戦準備Part1
        /// </summary>
        public IEnumerator WaitEnterRoomAsGuest()
        {
            string error = null;
            // Enters the room id that WaitInviteAsGuest copied from the live invite.
            Play.EnterRoom(RoomId, null, (errorMessage) =>
            {
                error = errorMessage;
            });

            while (!Play.EnteredRoomAsGuest)
            {
                yield return mErrorHelper.RetryEnterRoomAsGuest(error);
                // Success is taken either from the error helper or from the connection's own
                // entered flag.
                if (mErrorHelper.IsSuccess || Play.EnteredRoomAsGuest)
                {
                    mErrorHelper.Reset();
                    yield break;
                }
                yield return null;
            }
        }

        // 招待受諾前
        public IEnumerator WaitConfirmInviteStateAsGuest()
        {
            // Polls a static helper state until the invite can be confirmed, then raises the flag
            // that SetAcceptStateAsGuest later clears.
            while (!PvPReadyHelper.ValidConfirmInvitationState)
            {
                yield return null;
            }
            WaitingConfirmAcceptAsGuest = true;
        }

        // 招待承諾
        public void SetAcceptStateAsGuest()
        {
            WaitingConfirmAcceptAsGuest = false;
        }

        // HostのPendingが解除されて、Readyの最終処理に移るまでのFlags
        public IEnumerator WaitConfirmAcceptAsGuest()
        {
            ReadyStarted = true;
            // Ends only after SetAcceptStateAsGuest clears the flag.
            while (WaitingConfirmAcceptAsGuest)
            {
                yield return null;
            }
        }

        // 招待承諾受付
        public IEnumerator WaitAcceptInviteAsHost()
        {
            WaitingAcceptInviteAsHost = true;
            // If an ACCEPT_INVITE command already arrived and is pending, it is handled at once.
            // Otherwise one is awaited with the largest possible timeout, so in practice there is
            // none.
            Play.CheckPendingCommandOrListenOneShot(CommandType.ACCEPT_INVITE, (data) =>
            {
                WaitingAcceptInviteAsHost = false;
            }, int.MaxValue);

            while (WaitingAcceptInviteAsHost)
            {
                yield return null;
            }
        }

        // Ready ---------------------------------------------------------------

        public void SetWaitingDeckStates()
        {
            // From here on, a play-socket disconnect sets mDisconnectedInWaitingDeck, which the
            // deck-waiting coroutines check.
            Play.OnDisconnectPlayer = OnDisconnectInWaitingOpponentDeck;
        }

        // 相手のデッキNo.取得
        public IEnumerator WaitOpponentDeckNo(int timeoutSeconds)
        {
            return Routine.Serial(
                RetrieveOpponentDeckNo(timeoutSeconds)
            );
        }

        // NPCなら相手のデッキを直接セット
        public IEnumerator WaitOpponentDeckToNPC()
        {
            // Needs Opponent to be set, by StartInviteAsHost or RetrieveOpponent, and takes the
            // NPC's deck as it is with no network exchange.
            OpponentDeckNo = Opponent.NPCDeck.No.ToString();
            OpponentTrialDeckId = Opponent.NPCDeck.TrialDeckId;
            OpponentDeck = Opponent.NPCDeck;
            yield break;
        }

        // 相手のデッキモデル取得
        public IEnumerator WaitRetrieveOpponentDeck()
        {
            return Routine.Serial(
                RetrieveOpponentDeck()
            );
        }

        // Game送信: 対戦承諾
        public IEnumerator SendGameAcceptToHost()
        {
            PvPReadyStatus status = PvPReadyStatus.CONNECTING;
            // Sends an accept flag to the host as an ACCEPT_INVITE command and waits until the
            // send callback swaps CONNECTING for a final status.
            var json = "{accept: " + true + "}";
            var data = ToGameJSON(json);
            var command = CommandType.ACCEPT_INVITE;
            Game(command, data, resultStatus =>
            {
                status = resultStatus;
            });
            while (status == PvPReadyStatus.CONNECTING)
            {
                yield return null;
            }

            if (status != PvPReadyStatus.OK)
            {
                OnActionError(status, "対戦の承諾送信に失敗しました。");
                yield return null;
            }
        }

        // Game送信: 選出したデッキNo
        public IEnumerator SendGameOwnDeckNo()
        {
            PvPReadyStatus status = PvPReadyStatus.CONNECTING;
            string json = null;

            // Trial decks also send their trial deck id, which the opponent's
            // RetrieveOpponentDeckNo reads. For example, normal deck number 3 is sent as {deck_no:
            // 3}.
            if (OwnDeck.Type == DeckType.TRIAL_DECK)
                json = "{deck_no: " + OwnDeck.No + ", trial_deck_id: " + OwnDeck.TrialDeckId + "}";
            else
                json = "{deck_no: " + OwnDeck.No + "}";

            var data = ToGameJSON(json);
            var command = CommandType.DECK_NO;
            Game(command, data, resultStatus =>
            {
                status = resultStatus;
            });

            while (status == PvPReadyStatus.CONNECTING)
            {
                yield return null;
            }

            if (status != PvPReadyStatus.OK)
            {
                OnActionError(status, "自分のデッキ送信に失敗しました");
                yield return null;
            }

            // For a guest, sending its own deck number is the last ready step. For a host,
            // ReadyCompleted is set at the end of RetrieveOpponentDeck instead.
            if (!IsHost)
                this.ReadyCompleted = true;
        }

        // Utils ---------------------------------------------------------------

        void InitLive(string name)
        {
            // Any previous live connection is left before it is replaced.
            if (Live != null)
            {
                Live.Leave();
                Live = null;
            }
            Live = new PvPLiveConnection(name);
        }

        void InitPlay(string name, bool alreadyClosed = false)
        {
            if (Play != null)
            {
                // A connection that is still alive and not already closed is left first, and
                // destroyed once the leave succeeds or fails. Otherwise it is destroyed at once.
                if (!alreadyClosed && Play.IsAlive)
                {
                    // Leave後にDestroy
                    PvPPlayConnection prevPlay = Play;
                    prevPlay.Leave(() => prevPlay.Destroy(), (string error) => prevPlay.Destroy());
                }
                else
                {
                    Play.Destroy();
                }
                Play = null;
            }
            Play = new PvPPlayConnection(name);

            // Resetting the play connection also resets every match field and flag, so a caller
            // must copy any values it needs before calling this.
            IsHost = false;
            OpponentId = null;
            Opponent = null;
            OwnDeck = null;
            OpponentDeck = null;
            OpponentDeckNo = null;
            OpponentTrialDeckId = null;
            PvPType = PvPReadyType.UNKNOWN;
            PvPGroup = null;
            BoardId = null;
            RoomId = null;
            PlayServer = null;
            WaitingConfirmAcceptAsGuest = false;
            WaitingAcceptInviteAsHost = false;
            ReadyStarted = false;
            ReadyCompleted = false;
            mDisconnectedInWaitingDeck = false;
        }

        IEnumerator RetrieveOpponentDeckNo(int timeoutSeconds)
        {
            // Reads the opponent's DECK_NO command, whether it is pending or arrives later. A
            // missing trial_deck_id gives null. If nothing arrives within timeoutSeconds, a PvP
            // timeout error is raised.
            Play.CheckPendingCommandOrListenOneShot(CommandType.DECK_NO, (data) =>
            {
                OpponentDeckNo = (string)data["deck_no"];
                OpponentTrialDeckId = AppModel.ParseJSONValue<string>(data, "trial_deck_id", null);
            }, timeoutSeconds, () =>
            {
                OnActionError(PvPReadyStatus.ERRORS_PVP_TIMEOUT, "対戦相手のデッキ通知の待機にタイムアウトしました。");
            });

            // Only a received deck number ends this wait. A disconnect raises a socket error on
            // each pass, but the loop keeps waiting.
            while (OpponentDeckNo == null)
            {
                if (mDisconnectedInWaitingDeck)
                {
                    OnDisconncted();
                    yield return null;
                }
                yield return null;
            }
        }

        IEnumerator RetrieveOpponentDeck()
        {
            // Both the opponent's deck number and this player's own deck are needed, so a missing
            // one is reported as a no-such-deck API error.
            if (OpponentDeckNo == null || OwnDeck == null)
            {
                var apiError = new APIError(APIStatus.ERRORS_DECK_NOSUCHDECK, "OpponentDeckNo or OwnDeck is null.");
                OnAPIError(apiError);
                yield break;
            }

            // Without a trial deck id, the opponent's deck is fetched by number. A trial deck of
            // this player's own is looked up as NORMAL, and any other type keeps its own type.
            // With a trial deck id, the trial deck is fetched by that id.
            if (OpponentTrialDeckId == null)
            {
                var api = new PvPBattleOpponentDeckAPI(UserManager.Instance.Session);
                api.RegisterCallback((sender, deck) =>
                {
                    OpponentDeck = deck;
                }, (sender, apiError) =>
                {
                    OnAPIError(apiError);
                });
                var deckType = OwnDeck.Type == DeckType.TRIAL_DECK ? DeckType.NORMAL : OwnDeck.Type;
                api.Send(OpponentId, int.Parse(OpponentDeckNo), deckType);
            }
            else
            {
                var api = new PvPBattleOpponentTrialDeckAPI(UserManager.Instance.Session);
                api.RegisterCallback((sender, deck) =>
                {
                    OpponentDeck = deck;
                }, (sender, apiError) =>
                {
                    OnAPIError(apiError);
                });
                api.Send(OpponentId, OpponentTrialDeckId);
            }

            // Only a delivered deck ends this wait. An API error goes to the API-error callback
            // but does not end the loop.
            while (OpponentDeck == null)
            {
                yield return null;
            }

            if (mDisconnectedInWaitingDeck)
            {
                OnDisconncted();
                yield return null;
            }

            if (IsHost)
                this.ReadyCompleted = true;
        }

        /// <summary>
        /// Waits for SetOwnDeck and raises a socket error while a disconnect is flagged. Trial
        /// decks are used as they are. Any other deck is fetched again by number and type, and the
        /// fetched model replaces OwnDeck.
        /// </summary>
        public IEnumerator WaitOwnDeck()
        {
            while (OwnDeck == null)
            {
                if (mDisconnectedInWaitingDeck)
                {
                    OnDisconncted();
                }
                yield return null;
            }

            if (OwnDeck.Type == DeckType.TRIAL_DECK) yield break;

            bool waiting = true;
            var api = new PvPBattleDeckAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deck) =>
            {
                OwnDeck = deck;
                waiting = false;
            }, (sender, apiError) =>
            {
                OnAPIError(apiError);
            });
            api.Send(OwnDeck.No, OwnDeck.Type);

            while (waiting)
            {
                if (mDisconnectedInWaitingDeck)
                {
                    OnDisconncted();
                }
                yield return null;
            }
        }

        JSONClass ToGameJSON(string data)
        {
            // Gives null when the text does not parse to a JSON object. Game then sends an empty
            // object in its place.
            return JSON.Parse(data) as JSONClass;
        }

        void OnAPIError(APIError apiError)
        {
            if (mAPIErrorCallback != null)
            {
                mAPIErrorCallback(apiError);
            }
        }

        internal void OnActionError(PvPReadyStatus status, string displayMessage = null)
        {
            if (mActionErrorCallback != null)
            {
                mActionErrorCallback(status, displayMessage);
            }
        }

        void Game(CommandType command, JSONClass json, Action<PvPReadyStatus> callback)
        {
            // Turns the play connection's success and error callbacks into one status: OK, or the
            // status that the error helper maps from the error.
            Play.Game(command, json ?? new JSONClass(), () =>
            {
                callback(PvPReadyStatus.OK);
            }, error =>
            {
                callback(mErrorHelper.ToStatus(error));
            });
        }

        void OnDisconnectInWaitingOpponentDeck()
        {
            mDisconnectedInWaitingDeck = true;
        }

        void OnDisconncted()
        {
            OnActionError(PvPReadyStatus.SOCKET_ERROR, "接続が切断されました。インターネット接続を確認してください。");
        }
    }
}
