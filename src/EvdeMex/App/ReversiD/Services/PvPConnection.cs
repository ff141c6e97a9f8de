/*
 * Holds one WebSocket link to the play server and the state its subclasses share. CreateSocket
 * opens the socket on a background task and waits frame by frame until it opens or fails. The
 * socket's handlers run off the main thread and only set State or pass messages to Receive. Send
 * encrypts every message with AES and Receive decrypts it with the same key. Errors set a volatile
 * flag, which a coroutine polls on the main thread so it can call the stored error callback there.
 * Subclasses handle their own actions in ReceivedCMD.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles;
using Newtonsoft.Json;
using SimpleJSON;
using WebSocketSharp;

namespace EvdeMex.App.ReversiD.Services
{
public abstract class PvPConnection
{
    protected WebSocket _webSocket;

    /// <summary>
    /// One key serves both directions, read from the REVERSID_AES_KEY environment variable with a
    /// fixed fallback.
    /// </summary>
    private static readonly string PlayServerKey = Environment.GetEnvironmentVariable("REVERSID_AES_KEY") ?? "YOUR_PLAY_SERVER_KEY";

    /// <summary>
    /// Written from socket and task threads and read by the error watcher on the main thread, hence
    /// volatile.
    /// </summary>
    private volatile bool haserror;

    protected PvPConnection(string name)
    {
        this.Name = name;
    }

    public string Name { get; protected set; }

    public string Server { get; protected set; }

    [JsonIgnore]
    public PvPConnectionState State { get; protected set; }

    public ulong UserId { get; protected set; }

    public ulong OpponentId { get; protected set; }

    public string Session { get; protected set; }

    public string RoomId { get; set; }

    [JsonIgnore]
    public bool IsAlive
    {
        get
        {
            // Also false when the device has no network, even if the socket still reports itself
            // alive.
            return (_webSocket != null) && _webSocket.IsAlive && (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
        }
    }

    [JsonIgnore]
    public bool IsOpend
    {
        get { return State == PvPConnectionState.OPENED; }
    }

    [JsonIgnore]
    public bool AuthSucceed
    {
        get { return State == PvPConnectionState.AUTH_SUCCEED; }
    }

    [JsonIgnore]
    public bool DisconnectedOpponent
    {
        get { return State == PvPConnectionState.DISCONNECTED_OPPONENT; }
    }

    [JsonIgnore]
    public bool IsError
    {
        get { return State == PvPConnectionState.SERVICE_ERROR || State == PvPConnectionState.SOCKET_ERROR; }
    }

    [JsonIgnore]
    public string ErrorMessage { get; protected set; }

    [JsonIgnore]
    public Action OnDisconnectPlayer { get; set; }

    public event EventHandler<DisconnectPlayerEventArgs> DisconnectPlayerHandler;

    public event EventHandler<DisconnectOpponentEventArgs> DisconnectOpponentHandler;

    private static bool tryReservedPort;
    private const string RESERVED_PORT = "10080";

    [JsonIgnore]
    public bool Disconnected
    {
        get
        {
            return State == PvPConnectionState.DISCONNECTED || State == PvPConnectionState.UNKNOWN;
        }
    }

    [JsonIgnore]
    public string DebugMessage
    {
        get
        {
            return $"{Name}::State: {State}, Disconnected: {Disconnected}, ErrorMessage:{ErrorMessage}";
        }
    }

    protected IEnumerator CreateSocket(string server, string session, ulong userId, System.Action<string> error = null)
    {
        // Started first so that errors raised while connecting reach the callback.
        StartErrorWatch();

        this.Server = server;
        this.Session = session;
        this.UserId = userId;

        this.errorCallBack = error;

        // An open socket is kept; only the stored server, session and user change.
        if (this.IsAlive)
        {
            yield break;
        }

        if (_webSocket != null)
        {
            // This full Disconnect also fires the disconnect-player callbacks for the old socket.
            Disconnect();
        }

        server = tryReservedPort ? server.Replace("80", RESERVED_PORT) : server;

        _webSocket = new WebSocket(server);

        _webSocket.OnOpen += (sender, args) =>
        {
            State = PvPConnectionState.OPENED;
        };

        _webSocket.OnMessage += (sender, args) =>
        {
            // Runs on the socket's thread, so Receive and ReceivedCMD do too.
            Receive(args.Data);
        };

        _webSocket.OnError += (sender, args) =>
        {
            Error(PvPConnectionState.SOCKET_ERROR, args.Message);
        };

        _webSocket.OnClose += (sender, args) =>
        {
            State = PvPConnectionState.DISCONNECTED;
        };

        // websocket-sharp's *Async forms run through delegate BeginInvoke, which .NET (Core) does not support.
        var connecting = _webSocket;
        // The local copy keeps this task on the socket created here, even if the field is replaced
        // or cleared meanwhile.
        System.Threading.Tasks.Task.Run(() => connecting.Connect());

        // Ends only on OPENED or an error state; the caller's next routine starts after that.
        while (!IsOpend)
        {
            if (IsError)
            {
                yield break;
            }

            yield return null;
        }
    }

    private System.Collections.IEnumerator errorWatcher;

    private void StartErrorWatch()
    {
        StopErrorWatch();

        this.errorWatcher = _ErrorWatch();

        UnityUtils.StartCoroutine(this.errorWatcher);
    }

    private void StopErrorWatch()
    {
        UnityUtils.StopCoroutine(this.errorWatcher);

        this.errorWatcher = null;
    }

    private System.Action<string> errorCallBack;

    /// <summary>
    /// Waits for the flag and reports once through the stored callback. It then either tears down
    /// after a socket error, or logs the error and rearms itself.
    /// </summary>
    private IEnumerator _ErrorWatch()
    {
        while (!haserror)
        {
            yield return null;
        }

        if (errorCallBack != null)
        {
            errorCallBack(this.ErrorMessage);
        }

        errorCallBack = null;

        if (this.State == PvPConnectionState.SOCKET_ERROR)
        {
            // After a socket error the watcher is not rearmed; the next CreateSocket starts a new
            // one.
            this.Disconnect();
            yield break;
        }
        else
        {
            this.AddOutputHistory("Error", this.ErrorMessage);
        }

        // Cleared before rearming, or the new watcher would fire at once on the same error.
        this.haserror = false;

        this.StartErrorWatch();
    }

    /// <summary>
    /// Unlike Disconnect, this closes synchronously, keeps ErrorMessage and fires no disconnect
    /// callbacks.
    /// </summary>
    protected void DisconnectForReconnect()
    {
        if (this._webSocket == null)
        {
            return;
        }

        StopErrorWatch();

        this._webSocket.Close();
        this._webSocket = null;

        this.State = PvPConnectionState.DISCONNECTED;
    }

    protected virtual void Disconnect(string message = null)
    {
        if (this._webSocket == null)
        {
            return;
        }

        this.ErrorMessage = string.Empty;

        StopErrorWatch();

        // Closed on a background task so the caller does not wait for the close.
        var closing = this._webSocket;
        System.Threading.Tasks.Task.Run(() => closing.Close());
        this._webSocket = null;

        State = PvPConnectionState.DISCONNECTED;

        InvokeDisconnectPlayerCallBack(message);
    }

    #region WebSocket

    public void Send(JSONClass data, System.Action success = null, System.Action<string> error = null)
    {
        // Nothing is sent while in the background; the error callback is told at once and success
        // is never called.
        if (BattleMain.IsBackgroundApp)
        {
            if (error != null)
            {
                error("application is running in background.");
            }
            return;
        }

        if (this._webSocket == null)
        {
            throw new Exception("WebSocket is null.");
        }

        // Wire format is {memid: user id, data: payload}, encrypted as a whole.
        JSONClass jsonObject = new JSONClass();
        jsonObject.Add(Key.memid, this.UserId.ToString());
        jsonObject.Add(Key.data, data);

        if (data[Key.action].Value == Key.game)
        {
            AddInputHistory("Snd", jsonObject[Key.data][Key.content].ToString());
        }
        else
        {
            AddInputHistory("Snd", jsonObject.ToString());
        }

        string encData = AES.EncryptStringToBytes(PlayServerKey, jsonObject.ToString());

        // Replaces the stored error callback, even with null, so the watcher reports to the latest
        // caller.
        this.errorCallBack = error;
        var sending = _webSocket;
        var sent = System.Threading.Tasks.Task.Run(() => sending.Send(encData));
        sent.ContinueWith(task =>
        {
            // The flag takes the task's outcome, so a faulted send is picked up by the watcher.
            this.haserror = task.IsFaulted;
        });

        if (success != null)
        {
            UnityUtils.StartCoroutine(this.SyncCallSuccessCallback(sent, success));
        }
    }

    // Waits for this send's own task, so each waiter reports its own send however many complete in one frame.
    private IEnumerator SyncCallSuccessCallback(System.Threading.Tasks.Task sent, System.Action success)
    {
        while(!sent.IsCompleted)
        {
            yield return null;
        }

        if (!sent.IsFaulted)
        {
            success();
        }
    }

    protected virtual void OnDisconnectMessage()
    {
        if (DisconnectOpponentHandler != null)
        {
            DisconnectOpponentHandler(this, new DisconnectOpponentEventArgs());
        }
    }

    /// <summary>
    /// Runs on the socket's thread. A reply with success false becomes a SERVICE_ERROR carrying the
    /// server's message. Auth and disconnect are handled here. Any other action goes to
    /// ReceivedCMD, unless its data carries a message, which counts as an error.
    /// </summary>
    protected void Receive(string receivedData)
    {
        receivedData = AES.DecryptStringFromBytes(PlayServerKey, receivedData);
        JSONNode jsonNode = JSONNode.Parse(receivedData);
        bool success = jsonNode[Key.success].AsBool;
        JSONNode data = jsonNode[Key.data];

        if (success)
        {
            string action = (string) data[Key.action];

            switch (action)
            {
                case Key.auth:
                    AddOutputHistory("Rcv", data.ToString());
                    State = PvPConnectionState.AUTH_SUCCEED;
                    break;

                case Key.disconnect:
                    AddOutputHistory("Rcv", data.ToString());
                    OnDisconnectMessage();
                    break;

                default:
                    JSONNode response = data[Key.message];
                    if (response == null)
                    {
                        ReceivedCMD(action, data);
                    }
                    else
                    {
                        Error(PvPConnectionState.SERVICE_ERROR, (string)response);
                    }                    
                    break;
            }
        }
        else
        {
            Error(PvPConnectionState.SERVICE_ERROR, (string)data[Key.message]);
        }
    }

    protected virtual void ReceivedCMD(string action, JSONNode data)
    {
    }

    protected virtual void Error(PvPConnectionState state, string message)
    {
        // A null or empty message becomes "null" so the callback always gets text.
        if (string.IsNullOrEmpty(message)) message = "null";

        // State and message are written before the volatile flag, so the watcher sees both once it
        // sees the flag.
        State = state;
        ErrorMessage = message;
        haserror = true;
    }

    #endregion  // WebSocket

    /// <summary>
    /// The event fires on every call. OnDisconnectPlayer is one-shot and cleared after use, and the
    /// socket is closed only on a call that found it set.
    /// </summary>
    public void InvokeDisconnectPlayerCallBack(string message = null)
    {
        if (DisconnectPlayerHandler != null)
        {
            DisconnectPlayerHandler(this, new DisconnectPlayerEventArgs(message));
        }

        if (OnDisconnectPlayer == null) return;
        if (this.OnDisconnectPlayer != null)
        {
            this.OnDisconnectPlayer();
        }

        OnDisconnectPlayer = null;

        if (this._webSocket != null)
        {
            var closing = this._webSocket;
            System.Threading.Tasks.Task.Run(() => closing.Close());
        }
    }

    public void AddInputHistory(string title, string input)
    {
    }

    public void AddOutputHistory(string title, string output)
    {
    }
}

public class DisconnectPlayerEventArgs : EventArgs
{
    public DisconnectPlayerEventArgs(string message)
    {
        this.Message = message;
    }

    public string Message { get; private set; }
}

public class DisconnectOpponentEventArgs : EventArgs
{
}

}
