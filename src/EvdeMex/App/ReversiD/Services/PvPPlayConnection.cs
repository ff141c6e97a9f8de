/*
 * Runs one player-versus-player socket session: it connects and authenticates, creates, enters or
 * leaves rooms, sends game commands and hands incoming messages to one-shot listeners. Incoming
 * messages are not handled where they arrive: ReceivedCMD wraps each one in an action on a locked
 * queue, and a coroutine started by the constructor runs that queue once per frame. Game commands
 * that arrive with no listener wait in a per-type queue until CheckPendingCommandOrListenOneShot
 * takes them. Reconnect rebuilds the socket with staged retries, authenticates again and re-enters
 * the saved room. Work left by SetPendingAction or a failed ReturnState is stored under lock(this)
 * and replayed after the room is entered again or an opponent's "comein" arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Services
{
    public class PvPPlayConnection : PvPConnection
    {
        /// <summary>
        /// While this is non-null a reconnect is in progress and Reconnect returns at once; the
        /// chain's last step sets it back to null, and StopReconnectTask stops and clears it.
        /// </summary>
        private Routine2 reconnectThenEnterRoom = null;
        private const string INVALD_ADDRESS = "0.0.0.0";
        /// <summary>
        /// Routines started by the constructors and by Connect; Destroy stops them all. The
        /// reconnect chain is not kept here and is stopped through StopReconnectTask instead.
        /// </summary>
        private List<Routine2> tasks = new List<Routine2>();
        private ILiveStatus liveStatus;
        private Thread disconnectedDelayedThread;
        private GameStatus _gamestate = GameStatus.PREPARING;
        /// <summary>
        /// Action replayed once, under lock(this), after a reconnect re-enters the room or a
        /// "comein" arrives, and then cleared.
        /// </summary>
        private Action pendingAction;
        /// <summary>
        /// Set by ReturnState when its send fails, so the state report is sent again at the same
        /// replay points as pendingAction, and after it.
        /// </summary>
        private Action pendingReturnState;
        /// <summary>
        /// Handlers built by ReceivedCMD, guarded by lockObj; WatchActionQueue runs and clears
        /// them, and Destroy drops any that have not run.
        /// </summary>
        private List<Action> _actionQueue = new List<Action>();
        private object lockObj = new object();
        /// <summary>
        /// At most one listener per command type. ListenOneShot overwrites an earlier one, and
        /// ExecCmd removes it after it runs.
        /// </summary>
        private Dictionary<CommandType, GameCommand> listeningCmd = new Dictionary<CommandType, GameCommand>();
        /// <summary>
        /// Commands that arrived with no listener, keyed by type, each type's in the order they came:
        /// the opponent may send a later turn's (after a pass, which is not sent) before this side
        /// has taken the one before.
        /// </summary>
        private Dictionary<CommandType, Queue<SimpleJSON.JSONNode>> pendingCmd = new Dictionary<CommandType, Queue<SimpleJSON.JSONNode>>();

        public PvPPlayConnection(string name = null) : base(string.IsNullOrEmpty(name) ? "PLAY" : name)
        {
            // Clears listeners and pending commands before the queue watcher starts, so the
            // instance begins with no handlers.
            this.UnSubscribeAll();
            var task = Routine2.FromEnumerator(this.WatchActionQueue());
            tasks.Add(task);
            UnityUtils.StartCoroutine(task);
        }

        /// <summary>
        /// Used when Json.NET rebuilds the connection; like the other constructor it starts the
        /// queue watcher, so queued messages are run for such an instance.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public PvPPlayConnection(string name, string server, ulong userId, ulong opponentId, string session, string roomId) : base(name)
        {
            this.Server = server;
            this.UserId = userId;
            this.OpponentId = opponentId;
            this.Session = session;
            this.RoomId = roomId;
            this.UnSubscribeAll();
            var task = Routine2.FromEnumerator(this.WatchActionQueue());
            tasks.Add(task);
            UnityUtils.StartCoroutine(task);
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool EnteredRoomAsHost { get { return this.State == PvPConnectionState.ENTERED_ROOM_AS_HOST; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool EnteredRoomAsGuest { get { return this.State == PvPConnectionState.ENTERED_ROOM_AS_GEUST; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool ComeinOpponent { get { return this.State == PvPConnectionState.COMEIN_GUEST; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool IsConnectionAvailable { get; private set; }

        public GameStatus GameStatus
        {
            get
            {
                return this._gamestate;
            }
        }

        /// <summary>
        /// The value set here is what ReturnState reports to the opponent.
        /// </summary>
        public void SetGameStatus(GameStatus gamestate)
        {
            if (this._gamestate == gamestate)
            {
                return;
            }
            this._gamestate = gamestate;
        }
        /// <summary>
        /// Polls once per frame until the queue has entries, then runs the whole batch in arrival
        /// order and clears it. Actions run while lockObj is held, so a ReceivedCMD call from
        /// another thread waits until the batch is finished.
        /// </summary>
        private IEnumerator WatchActionQueue()
        {
            while (true)
            {
                var isEmptyAction = true;
                while (isEmptyAction)
                {
                    lock (lockObj)
                    {
                        isEmptyAction = this._actionQueue.Count == 0;
                    }
                    yield return null;
                }
                lock (lockObj)
                {
                    this._actionQueue.ForEach(act =>
                    {
                        act();
                    });
                    this._actionQueue.Clear();
                }
            }
        }
        /// <summary>
        /// Teardown order: stop the started routines (including the queue watcher), stop any
        /// reconnect (which also raises the disconnect-player callback), drop queued handlers so
        /// none run later, clear listeners, then close the socket and heartbeat.
        /// </summary>
        public void Destroy(string message = null)
        {
            if (this.tasks != null)
            {
                this.tasks.ForEach(task =>
                {
                    task.Stop();
                });
            }
            this.tasks.Clear();
            this.StopReconnectTask(message);
            lock (lockObj)
            {
                this._actionQueue.Clear();
            }
            this.UnSubscribeAll();
            Disconnect(message);
        }

        /// <summary>
        /// Auth waits until AuthSucceed is true, so the heartbeat starts only after the server has
        /// accepted the session.
        /// </summary>
        public void Connect(string server, string session, ulong userId, Action<string> error = null)
        {
            var task = Routine2.Serial(
                CreateSocket(server, session, userId, error),
                Auth(session, error),
                // when auth successed
                Routine2.Func(this.StartHeartBeat)
            );
            tasks.Add(task);
            UnityUtils.StartCoroutine(task);
        }
        /// <summary>
        /// Waits while there is no network or the local address reads as the unset one, for at most
        /// timeoutframe frames. Trace with timeoutframe 0 and no network: the check 0 &lt;= 0
        /// passes and decrements the value to -1, the loop breaks, and -1 &lt; 0 calls
        /// timeoutAction. If the network comes up in time, the counter stays at 0 or above and
        /// nothing is reported.
        /// </summary>
        private IEnumerator WaitForReadyNetwork(int timeoutframe, Action<string> timeoutAction)
        {
            while (Application.internetReachability == NetworkReachability.NotReachable || Network.player.ipAddress.Equals(INVALD_ADDRESS))
            {
                if (timeoutframe-- <= 0)
                {
                    break;
                }
                yield return null;
            }
            if (timeoutframe < 0)
            {
                timeoutAction("reconnect timeout");
            }
        }

        /// <summary>
        /// Because this is an iterator, condition() is read on the first MoveNext, when the serial
        /// chain reaches this step, and not when the chain is built. The retry steps in Reconnect
        /// depend on this to see the failure count as it stands at that moment.
        /// </summary>
        private IEnumerator RunIf(Func<bool> condition, IEnumerator routine)
        {
            if (!condition())
            {
                yield break;
            }
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
        }

        /// <summary>
        /// The error argument is not used; the fixed message is always shown through the
        /// disconnect-player callback.
        /// </summary>
        private void StopReconnectTask(string error)
        {
            // finalize reconnect process.
            if (reconnectThenEnterRoom != null)
            {
                this.reconnectThenEnterRoom.Stop();
            }
            this.reconnectThenEnterRoom = null;

            // display error dialog.
            InvokeDisconnectPlayerCallBack("連線失敗。\n請在安定的網路環境中進行遊玩。");
        }

        /// <summary>
        /// Each attempt's error callback raises createSocketRetry, and each RunIf step runs only if
        /// that many attempts have failed so far. After one failure, the next step waits 1 s and
        /// tries again. If that attempt succeeds the count stays at 1 and every later RunIf is
        /// skipped. The retries wait 1, 2, 2 and 3 seconds, and a failure on the last one ends the
        /// chain through StopReconnectTask.
        /// </summary>
        public void Reconnect()
        {
            if (this.reconnectThenEnterRoom != null)
            {
                return;
            }
            var createSocketRetry = 0;
            // Stays false until the room is entered again, either in the EnterRoom callback below
            // or when an "enter" message is handled.
            this.IsConnectionAvailable = false;

            this.reconnectThenEnterRoom = Routine2.Serial(
                Routine2.Func(DisconnectForReconnect),
                WaitForReadyNetwork(Application.targetFrameRate * 15, StopReconnectTask),
                CreateSocket(this.Server, this.Session, this.UserId, error =>
                {
                    createSocketRetry++;
                    DisconnectForReconnect();
                }),
                RunIf(() => createSocketRetry > 0, Routine2.Serial(
                    Routine2.Wait(1.0f),
                    CreateSocket(this.Server, this.Session, this.UserId, error =>
                    {
                        createSocketRetry++;
                        DisconnectForReconnect();
                    })
                )),
                RunIf(() => createSocketRetry > 1, Routine2.Serial(
                    Routine2.Wait(2.0f),
                    CreateSocket(this.Server, this.Session, this.UserId, error =>
                    {
                        createSocketRetry++;
                        DisconnectForReconnect();
                    })
                )),
                RunIf(() => createSocketRetry > 2, Routine2.Serial(
                    Routine2.Wait(2.0f),
                    CreateSocket(this.Server, this.Session, this.UserId, error =>
                    {
                        createSocketRetry++;
                        DisconnectForReconnect();
                    })
                )),
                RunIf(() => createSocketRetry > 3, Routine2.Serial(
                    Routine2.Wait(3.0f),
                    CreateSocket(this.Server, this.Session, this.UserId, error =>
                    {
                        StopReconnectTask(error);
                    })
                )),
                Auth(this.Session, error =>
                {
                    StopReconnectTask(error);
                }),
                Routine2.Func(() =>
                {
                    this.EnterRoom(this.RoomId, () =>
                    {
                        // The same lock and the same replay order are used in the "comein"
                        // handler, so each stored action runs only once even if both paths fire.
                        lock (this)
                        {
                            if (this.pendingAction != null)
                            {
                                this.pendingAction();
                                this.pendingAction = null;
                            }
                            if (this.pendingReturnState != null)
                            {
                                this.pendingReturnState();
                                this.pendingReturnState = null;
                            }
                            this.IsConnectionAvailable = true;
                        }
                        // Clearing the field lets a later Reconnect start a new chain.
                        this.reconnectThenEnterRoom = null;
                    });
                })
            );
            UnityUtils.StartCoroutine(this.reconnectThenEnterRoom);
        }

        /// <summary>
        /// Stops the heartbeat first so it does not keep running on a closed socket.
        /// </summary>
        protected override void Disconnect(string message = null)
        {
            this.StopHeartBeat();
            base.Disconnect(message);
        }

        /// <summary>
        /// まず，問答無用で認証を行う。
        /// </summary>
        private IEnumerator Auth(string session, Action<string> error = null)
        {
            var data = new SimpleJSON.JSONClass();
            data["action"] = "auth";
            data["session"] = session;
            this.Send(data, null, error);
            while (!this.AuthSucceed)
            {
                yield return null;
            }
            this.ResetHeartBeat();
        }

        public void CreateRoom(string opponentId, string pvpType, string boardId, string pvpGroup, Action callback = null, Action<string> error = null)
        {
            var data = new SimpleJSON.JSONClass();
            data["action"] = "create";
            data["rival"] = opponentId;
            data["pvp_type"] = pvpType;
            data["board_type_id"] = boardId;
            // pvp_group is added only when given, so a null group leaves the key out of the
            // message.
            if (pvpGroup != null)
            {
                data["pvp_group"] = pvpGroup;
            }

            this.Send(data, callback, error);
            this.ResetHeartBeat();
        }

        public void EnterRoom(string roomId, Action callback = null, Action<string> error = null)
        {
            var data = new SimpleJSON.JSONClass();
            data["action"] = "enter";
            data["roomid"] = roomId;
            this.Send(data, callback, error);
            this.ResetHeartBeat();
        }

        /// <summary>
        /// Each of the three checks reports through error, if one was given, and returns without
        /// sending. An exception thrown by Send is also passed to error as its message.
        /// </summary>
        public void Leave(Action callback = null, Action<string> error = null)
        {
            if (string.IsNullOrEmpty(this.RoomId))
            {
                var errormsg = "you're not in any room";
                if (error != null)
                {
                    error(errormsg);
                }
                return;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                var errormsg = "you're offline.";
                if (error != null)
                {
                    error(errormsg);
                }
                return;
            }
            if (this._webSocket == null)
            {
                var errormsg = "websocket is null.";
                if (error != null)
                {
                    error(errormsg);
                }
                return;
            }
            var data = new SimpleJSON.JSONClass();
            data["action"] = "leave";
            data["roomid"] = this.RoomId;
            try
            {
                this.Send(data, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }, error);
            }
            catch (Exception e)
            {
                if (error != null)
                {
                    error(e.Message);
                }
            }
        }

        /// <summary>
        /// Any earlier liveStatus is replaced without being stopped here; StopHeartBeat or
        /// SwitchPvPConnectionMethod stop the one that is current.
        /// </summary>
        public void StartHeartBeat()
        {
            this.liveStatus = new HeartBeat(this);
            this.liveStatus.Start();
        }

        /// <summary>
        /// Called after each outgoing request so the live-status timer counts from the latest send.
        /// </summary>
        public void ResetHeartBeat()
        {
            if (this.liveStatus == null)
            {
                return;
            }
            this.liveStatus.Reset();
        }
        public void StopHeartBeat()
        {
            if (this.liveStatus == null)
            {
                return;
            }
            this.liveStatus.Stop();
            this.liveStatus = null;
        }

        public void Game(CommandType cmd, Action success = null, Action<string> error = null)
        {
            this.Game(cmd, new SimpleJSON.JSONClass(), success, error);
        }
        /// <summary>
        /// Writes "cmd" into the caller's json object and nests it as "content" of a "game" message
        /// addressed to the current RoomId.
        /// </summary>
        public void Game(CommandType cmd, SimpleJSON.JSONClass json, Action success2 = null, Action<string> error2 = null)
        {
            json["cmd"] = cmd.ToString();
            var data = new SimpleJSON.JSONClass();
            data["action"] = "game";
            data["roomid"] = RoomId;
            data["content"] = json;
            this.Send(data, success2, error2);
            this.ResetHeartBeat();
        }

        #region callbacks
        /// <summary>
        /// If a command of this type has already arrived, the oldest one is taken off the queue and
        /// success runs at once, in this call. Otherwise a listener is registered and success runs
        /// later from ExecCmd.
        /// </summary>
        public void CheckPendingCommandOrListenOneShot(CommandType cmd, Action<SimpleJSON.JSONNode> success, long timeoutSec = int.MaxValue, Action timeout = null)
        {
            if (pendingCmd.ContainsKey(cmd) && pendingCmd[cmd].Count > 0)
            {
                success(pendingCmd[cmd].Dequeue());
                return;
            }
            this.ListenOneShot(cmd, success, timeoutSec, timeout);
        }
        /// <summary>
        /// The deadline is in DateTime ticks. With the default of int.MaxValue seconds, 2147483647
        /// × 10,000,000 adds about 2.1e16 ticks, which still fits in a long added to the current
        /// tick count.
        /// </summary>
        public void ListenOneShot(CommandType cmd, Action<SimpleJSON.JSONNode> success, long timeoutSec = int.MaxValue, Action timeout = null)
        {
            var gcmd = new GameCommand(cmd, success, DateTime.Now.Ticks + timeoutSec * TimeSpan.TicksPerSecond, timeout, this);
            listeningCmd[cmd] = gcmd;
        }
        public void ClearPendingCmd()
        {
            this.pendingCmd.Clear();
        }
        public void UnSubscribe(CommandType cmd)
        {
            // Commands of this type still pending came for a later turn: they stay.
            if (!listeningCmd.ContainsKey(cmd))
            {
                return;
            }
            listeningCmd.Remove(cmd);
        }

        /// <summary>
        /// Each listener is destroyed through a copied list before the dictionary is cleared;
        /// pending commands are dropped as well.
        /// </summary>
        public void UnSubscribeAll()
        {
            this.listeningCmd.Values.ToList().ForEach(gcmd =>
            {
                gcmd.Destroy();
            });
            this.listeningCmd.Clear();
            this.pendingCmd.Clear();
        }

        /// <summary>
        /// Replaces the heartbeat with an OpponentLiveStatus monitor on the same connection.
        /// </summary>
        public void SwitchPvPConnectionMethod()
        {
            this.StopHeartBeat();
            this.liveStatus = new OpponentLiveStatus(this);
            this.liveStatus.Start();
        }
        #endregion

        protected override void OnDisconnectMessage()
        {
            // The opponent is declared gone only after 15 seconds; a "comein" in that window
            // interrupts the thread and cancels it. State is then set from this background thread.
            this.disconnectedDelayedThread = new Thread(obj =>
            {
                try
                {
                    System.Threading.Thread.Sleep(15000);
                }
                catch (ThreadInterruptedException)
                {
                    return;
                }
                this.State = PvPConnectionState.DISCONNECTED_OPPONENT;
                base.OnDisconnectMessage();
            });
            this.disconnectedDelayedThread.Start();
        }

        /// <summary>
        /// Called with each received message; the switch runs later on the queue watcher, not in
        /// this call.
        /// </summary>
        protected override void ReceivedCMD(string action, SimpleJSON.JSONNode data)
        {
            lock (lockObj)
            {
                this._actionQueue.Add(() =>
                {
                    if (action != "game")
                    {
                        this.AddOutputHistory("Rcv", ((object)data).ToString());
                    }
                    switch (action)
                    {
                        case "create":
                            this.RoomId = data["roomid"];
                            this.State = PvPConnectionState.ENTERED_ROOM_AS_HOST;
                            break;
                        case "comein":
                            // An opponent who comes back within the 15-second window cancels the
                            // pending opponent-disconnected state.
                            if (this.disconnectedDelayedThread != null)
                            {
                                this.disconnectedDelayedThread.Interrupt();
                                this.disconnectedDelayedThread = null;
                            }
                            lock (this)
                            {
                                if (this.pendingAction != null)
                                {
                                    this.pendingAction();
                                    this.pendingAction = null;
                                }
                                if (this.pendingReturnState != null)
                                {
                                    this.pendingReturnState();
                                    this.pendingReturnState = null;
                                }
                            }
                            // Stored work is replayed for every "comein", but only the room's
                            // owner moves to COMEIN_GUEST.
                            if (data["owner"].Value != this.UserId.ToString())
                            {
                                return;
                            }
                            this.State = PvPConnectionState.COMEIN_GUEST;
                            break;
                        case "enter":
                            // Set before the client check, so any "enter" message marks the
                            // connection available again, including the one that ends a reconnect.
                            this.IsConnectionAvailable = true;
                            // Only the joining client takes the room and user ids from this
                            // message and becomes guest.
                            if (data["client"].Value != this.UserId.ToString())
                            {
                                return;
                            }
                            this.RoomId = data["roomid"];
                            this.OpponentId = ulong.Parse(data["owner"].Value);
                            this.UserId = ulong.Parse(data["client"].Value);
                            this.State = PvPConnectionState.ENTERED_ROOM_AS_GEUST;
                            break;
                        case "leave":
                            this.State = PvPConnectionState.DISCONNECTED_OPPONENT;
                            break;
                        case "exit":
                            break;
                        case "pong":
                            try
                            {
                                // A "pong" goes through ExecCmd as BEAT_ECHO, so it reaches a
                                // heartbeat listener if one is registered and is dropped
                                // otherwise.
                                this.ExecCmd(CommandType.BEAT_ECHO, null);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        case "game":
                            var content = data["content"];
                            var jsonCmd = content["cmd"].Value;
                            this.AddOutputHistory("Rcv", jsonCmd);
                            try
                            {
                                // Command names that are not CommandType members are ignored.
                                // Exceptions from parsing or from a listener are swallowed, so one
                                // bad message does not stop the queue.
                                if (!Enum.IsDefined(typeof(CommandType), jsonCmd))
                                {
                                    return;
                                }
                                var cmdType = (CommandType)Enum.Parse(typeof(CommandType), jsonCmd);
                                this.ExecCmd(cmdType, content);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        default:
                            this.Error(PvPConnectionState.SERVICE_ERROR, "Undefined action received.");
                            break;
                    }
                });
            }
        }

        public void SetPendingAction(Action action)
        {
            lock (this)
            {
                this.pendingAction = action;
            }
        }
        public void ClearPendingAction()
        {
            lock (this)
            {
                this.pendingAction = null;
            }
        }

        /// <summary>
        /// Sends the current GameStatus to the opponent. If the send reports an error or throws,
        /// this method is stored as pendingReturnState and is called again after a reconnect or a
        /// "comein".
        /// </summary>
        public void ReturnState()
        {
            var content = new SimpleJSON.JSONClass();
            content["state"] = this._gamestate.ToString();

            Action<string> error = _ =>
            {
                lock (this)
                {
                    this.pendingReturnState = new Action(this.ReturnState);
                }
            };
            try
            {
                this.Game(CommandType.RETURN_STATE, content, null, error);
            }
            catch (Exception)
            {
                lock (this)
                {
                    this.pendingReturnState = new Action(this.ReturnState);
                }
            }
        }

        /// <summary>
        /// With no listener, OPPONENT_LIVE_STATUS and BEAT_ECHO are dropped and any other type is
        /// queued in pendingCmd in arrival order. With a listener that is not valid, nothing runs
        /// and the listener is left in place. A valid listener runs once and is then removed, which
        /// makes it one-shot.
        /// </summary>
        private void ExecCmd(CommandType cmdType, SimpleJSON.JSONNode content)
        {
            if (!this.listeningCmd.ContainsKey(cmdType))
            {
                if (cmdType == CommandType.OPPONENT_LIVE_STATUS)
                {
                    return;
                }
                if (cmdType == CommandType.BEAT_ECHO)
                {
                    return;
                }
                if (!this.pendingCmd.ContainsKey(cmdType))
                {
                    this.pendingCmd[cmdType] = new Queue<SimpleJSON.JSONNode>();
                }
                this.pendingCmd[cmdType].Enqueue(content);
                return;
            }
            var gcmd = this.listeningCmd[cmdType];
            if (!gcmd.IsValid)
            {
                return;
            }
            gcmd.Exec(content);
            this.listeningCmd.Remove(cmdType);
        }
    }
}
