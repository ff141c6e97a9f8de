// Stand-in for the game's PvP socket servers (not the real servers' code): a WebSocket server on
// 127.0.0.1 (.NET's HttpListener: WebSocketSharp's WebSocketServer, on .NET, drops a connection whose first
// message, the client's auth, comes in before its accept is done, as it may on a loaded machine: its open()
// hands that message to a delegate's BeginInvoke, which .NET does not have) with two services, /play
// (rooms: auth, ping, create, enter, game, leave, as Services/PvPPlayConnection sends them; a game
// command OPPONENT_LIVE_STATUS is answered, not relayed: an error while the rival is offline, the room
// told closed once the rival has been gone LEFT_SECONDS) and
// /live (auth, set; a room created for a rival sends that rival's live socket "invited", as
// Services/PvPLiveConnection reads it). Each message is the hex AES text of the project's own
// Services.AES with the REVERSID_AES_KEY key: in, { "memid": ..., "data": { "action": ... } };
// out, { "success": true, "data": { "action": ..., ... } }. Game commands are relayed to the other
// member of the room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using EvdeMex.App.ReversiD.Services;
using SimpleJSON;

namespace GameServer
{
    public class Relay : IDisposable
    {
        private class Room
        {
            public string Id;
            public string Owner;
            public string Client;
        }

        private class Member
        {
            private readonly Relay mRelay;
            private readonly bool mLive;
            private WebSocket mSocket;
            public string UserId { get; private set; }

            public Member(Relay relay, bool live)
            {
                mRelay = relay;
                mLive = live;
            }

            public void Post(JSONClass data)
            {
                var envelope = new JSONClass();
                envelope["success"].AsBool = true;
                envelope["data"] = data;
                var text = Encoding.UTF8.GetBytes(AES.EncryptStringToBytes(Key(), envelope.ToString()));
                try { mSocket.SendAsync(new ArraySegment<byte>(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }
                catch (Exception) { }
            }

            private void OnMessage(string data)
            {
                JSONNode message;
                try { message = JSON.Parse(AES.DecryptStringFromBytes(Key(), data)); }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[GameServer] PvP: unreadable message: " + ex.Message);
                    return;
                }
                UserId = message["memid"].Value;
                lock (mRelay)
                {
                    mRelay.Handle(this, mLive, message["data"]);
                }
            }

            /// <summary>Accepts the socket and reads its messages one after another until it closes.</summary>
            public void Run(HttpListenerContext context)
            {
                var buffer = new byte[4096];
                var text = new MemoryStream();
                try
                {
                    mSocket = context.AcceptWebSocketAsync(null).Result.WebSocket;
                    while (true)
                    {
                        var got = mSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                        if (got.MessageType == WebSocketMessageType.Close)
                        {
                            // Under the relay's lock, as Post sends: a socket takes one send at a time.
                            lock (mRelay) { mSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait(); }
                            break;
                        }
                        text.Write(buffer, 0, got.Count);
                        if (got.EndOfMessage)
                        {
                            OnMessage(Encoding.UTF8.GetString(text.ToArray()));
                            text.SetLength(0);
                        }
                    }
                }
                catch (Exception) { }
                lock (mRelay)
                {
                    mRelay.Closed(this, mLive);
                }
            }
        }

        private readonly HttpListener mListener;
        private readonly Dictionary<string, Member> mPlay = new Dictionary<string, Member>();
        private readonly Dictionary<string, Member> mLive = new Dictionary<string, Member>();
        private readonly Dictionary<string, Room> mRooms = new Dictionary<string, Room>();
        private int mLastRoomId;
        // Who left each room by closing the play socket (first first) and the moves relayed in it, kept after the room is gone.
        private readonly Dictionary<string, List<string>> mGone = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, int> mMoves = new Dictionary<string, int>();
        // When each user's play socket closed; one not back within LEFT_SECONDS has left its room for good.
        private readonly Dictionary<string, DateTime> mClosedAt = new Dictionary<string, DateTime>();
        private const double LEFT_SECONDS = 30;

        public int Port { get; private set; }
        /// <summary>ws://127.0.0.1:PORT; the services are Url + "/play" and Url + "/live".</summary>
        public string Url { get { return "ws://127.0.0.1:" + Port; } }

        private Relay(int port)
        {
            Port = port;
            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            new Thread(Accept) { IsBackground = true, Name = "GameServer PvP" }.Start();
        }

        private void Accept()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try { context = mListener.GetContext(); }
                catch (Exception) { return; }
                var member = new Member(this, context.Request.Url.AbsolutePath == "/live");
                new Thread(() => member.Run(context)) { IsBackground = true, Name = "GameServer PvP" }.Start();
            }
        }

        /// <summary>Starts the socket servers on 127.0.0.1:PORT (0: a free port). Dispose() stops them.</summary>
        public static Relay Start(int port)
        {
            return new Relay(port == 0 ? Server.FreePort() : port);
        }

        public void Dispose()
        {
            try { mListener.Stop(); mListener.Close(); } catch (Exception) { }
        }

        /// <summary>The members who left the room by closing their play socket, the first first.</summary>
        public List<string> Gone(string roomId)
        {
            lock (this)
            {
                List<string> gone;
                return mGone.TryGetValue(roomId ?? string.Empty, out gone) ? new List<string>(gone) : new List<string>();
            }
        }

        /// <summary>The moves (placed pieces and time-outs) relayed in the room.</summary>
        public int Moves(string roomId)
        {
            lock (this)
            {
                int moves;
                mMoves.TryGetValue(roomId ?? string.Empty, out moves);
                return moves;
            }
        }

        private static string Key()
        {
            return Environment.GetEnvironmentVariable("REVERSID_AES_KEY") ?? string.Empty;
        }

        private static JSONClass Reply(string action)
        {
            var data = new JSONClass();
            data["action"] = action;
            return data;
        }

        private void Handle(Member from, bool live, JSONNode data)
        {
            string action = data["action"].Value;
            Console.Error.WriteLine("[GameServer] PvP " + (live ? "live" : "play") + " " + from.UserId + ": " + action);
            switch (action)
            {
                case "auth":
                    (live ? mLive : mPlay)[from.UserId] = from;
                    from.Post(Reply("auth"));
                    break;
                case "ping":
                    from.Post(Reply("pong"));
                    break;
                case "set":
                    from.Post(Reply("set"));
                    break;
                case "create":
                    {
                        var room = new Room { Id = (++mLastRoomId).ToString(), Owner = from.UserId };
                        mRooms[room.Id] = room;
                        var created = Reply("create");
                        created["roomid"] = room.Id;
                        from.Post(created);
                        Member rival;
                        if (!string.IsNullOrEmpty(data["rival"].Value) && mLive.TryGetValue(data["rival"].Value, out rival))
                        {
                            var invited = Reply("invited");
                            invited["roomid"] = room.Id;
                            invited["server"] = Url + "/play";
                            invited["owner"] = from.UserId;
                            invited["pvp_type"] = data["pvp_type"].Value;
                            invited["board_type_id"] = data["board_type_id"].Value;
                            invited["pvp_group"] = data["pvp_group"].Value;
                            rival.Post(invited);
                        }
                    }
                    break;
                case "enter":
                    {
                        Room room;
                        if (!mRooms.TryGetValue(data["roomid"].Value, out room))
                        {
                            var missing = Reply("enter");
                            missing["message"] = "no such room";
                            from.Post(missing);
                            break;
                        }
                        room.Client = from.UserId;
                        var entered = Reply("enter");
                        entered["roomid"] = room.Id;
                        entered["owner"] = room.Owner;
                        entered["client"] = room.Client;
                        from.Post(entered);
                        var comein = Reply("comein");
                        comein["roomid"] = room.Id;
                        comein["owner"] = room.Owner;
                        comein["client"] = room.Client;
                        Post(room.Owner, comein);
                    }
                    break;
                case "game":
                    {
                        var game = Reply("game");
                        game["content"] = data["content"];
                        Room played = Find(data["roomid"].Value, from.UserId);
                        if (data["content"]["cmd"].Value == "OPPONENT_LIVE_STATUS")
                        {
                            // Asked of the server, not relayed: the rival offline, or gone for good (its room closed).
                            string rival = played == null ? null : played.Owner == from.UserId ? played.Client : played.Owner;
                            DateTime closed;
                            if (rival == null || !mPlay.ContainsKey(rival) && mClosedAt.TryGetValue(rival, out closed) && (DateTime.UtcNow - closed).TotalSeconds > LEFT_SECONDS)
                            {
                                game["message"] = "errors.play.closed.room";
                                from.Post(game);
                            }
                            else if (!mPlay.ContainsKey(rival))
                            {
                                game["message"] = "errors.play.offline.rival";
                                from.Post(game);
                            }
                            break;
                        }
                        if (played != null && (data["content"]["cmd"].Value == "PLACED_PIECE" || data["content"]["cmd"].Value == "I_TIME_OUT"))
                        {
                            mMoves[played.Id] = Moves(played.Id) + 1;
                        }
                        Post(Other(data["roomid"].Value, from.UserId), game);
                    }
                    break;
                case "leave":
                    {
                        Post(Other(data["roomid"].Value, from.UserId), Reply("leave"));
                        from.Post(Reply("exit"));
                        mRooms.Remove(data["roomid"].Value);
                    }
                    break;
                default:
                    {
                        var unknown = Reply(action);
                        unknown["message"] = "unknown action";
                        from.Post(unknown);
                    }
                    break;
            }
        }

        private void Closed(Member member, bool live)
        {
            if (member.UserId == null) { return; }
            var sessions = live ? mLive : mPlay;
            Member current;
            if (sessions.TryGetValue(member.UserId, out current) && current == member)
            {
                sessions.Remove(member.UserId);
            }
            if (live) { return; }
            mClosedAt[member.UserId] = DateTime.UtcNow;
            foreach (var room in mRooms.Values)
            {
                if (room.Owner == member.UserId || room.Client == member.UserId)
                {
                    if (!mGone.ContainsKey(room.Id)) { mGone[room.Id] = new List<string>(); }
                    mGone[room.Id].Add(member.UserId);
                    Post(room.Owner == member.UserId ? room.Client : room.Owner, Reply("disconnect"));
                }
            }
        }

        /// <summary>The other member of the room (the one "game" is without a roomid: the user's room).</summary>
        private string Other(string roomId, string userId)
        {
            Room room = Find(roomId, userId);
            if (room == null) { return null; }
            return room.Owner == userId ? room.Client : room.Owner;
        }

        private Room Find(string roomId, string userId)
        {
            Room room;
            if (string.IsNullOrEmpty(roomId) || !mRooms.TryGetValue(roomId, out room))
            {
                room = null;
                foreach (var r in mRooms.Values)
                {
                    if (r.Owner == userId || r.Client == userId) { room = r; }
                }
            }
            return room;
        }

        private void Post(string userId, JSONClass data)
        {
            Member member;
            if (userId != null && mPlay.TryGetValue(userId, out member))
            {
                member.Post(data);
            }
        }
    }
}
