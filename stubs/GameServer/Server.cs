// Stand-in for the game's server (not the real server's code): an HTTP listener on 127.0.0.1 that
// answers each API path (POST /api<path>, form body data=<hex>) with the data file of that path,
// <dataDir><path>.txt, the same files AppAPI.LoadDebugJSON reads in WITHOUT_ACCOUNT mode. Requests
// and replies go through the project's own AESUtils (zip + AES with the REVERSID_AES_KEY key).
// A data file's top-level "echo" array names request data fields copied into the reply's data (so a
// saved deck, a new name or a received gift comes back as posted); a string "@request.NAME" becomes
// the request's field NAME, "@now", "@now+MS" or "@now-MS" the server's time in Unix milliseconds
// (plus/minus MS), "@ws/play" or "@ws/live" the PvP socket servers' URL (Relay); "time" is set to now.
// ("echo" and plain times keep a file readable as it stands, as the WITHOUT_ACCOUNT mode reads it.) A few paths
// depend on the request (see ByRequest): a user id per new device, quick-search pairing, gacha draws,
// and a new player's first-play progress (REVERSID_NEW_PLAYER=1: a new device is a new member).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace GameServer
{
    public class Server : IDisposable
    {
        private const string API_ROOT = "/api";
        private const string ECHO_KEY = "echo";
        private const string REQUEST_MARK = "@request.";
        private const string NOW_MARK = "@now";
        private const string SOCKET_MARK = "@ws";
        private const string NEW_PLAYER_SETTING = "REVERSID_NEW_PLAYER";
        private const string FIRST_PLAY_KEY = "firstplay_status";

        private readonly HttpListener mListener;
        private readonly string mDataDir;
        private readonly Thread mThread;
        private const string UUID_PREFIX = "uuid-";
        private const string SESSION_PREFIX = "sess-";
        private readonly List<string> mUsers = new List<string>();
        private readonly Dictionary<string, string> mMatched = new Dictionary<string, string>();
        private string mWaiting;
        private readonly Dictionary<string, FirstPlayStatus> mFirstPlay = new Dictionary<string, FirstPlayStatus>();

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        private Server(int port, string dataDir)
        {
            Port = port;
            mDataDir = dataDir;
            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            PvP = Relay.Start(0);
            mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            mThread.Start();
        }

        /// <summary>
        /// Starts answering on http://127.0.0.1:PORT/ from the data files of dataDir
        /// (the _DummyAPI folder); port 0 takes a free port (see Url). Dispose() stops it.
        /// </summary>
        public static Server Start(int port, string dataDir)
        {
            return new Server(port == 0 ? FreePort() : port, dataDir);
        }

        /// <summary>The PvP socket servers (Relay), started with the HTTP server.</summary>
        public Relay PvP { get; private set; }

        internal static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            try { mListener.Stop(); mListener.Close(); } catch (Exception) { }
            PvP.Dispose();
        }

        private void Loop()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try { context = mListener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string reply;
            try
            {
                reply = Reply(context.Request);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[GameServer] " + context.Request.Url.AbsolutePath + ": " + e);
                reply = Encode(ErrorReply("errors.server.exception"));
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        private string Reply(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            if (path.StartsWith(API_ROOT + "/", StringComparison.Ordinal))
            {
                path = path.Substring(API_ROOT.Length);
            }
            JSONNode requestNode = ReadRequest(request);
            JSONNode requestData = requestNode != null ? requestNode["data"] : null;

            string file = Path.Combine(mDataDir, path.TrimStart('/') + ".txt");
            if (!File.Exists(file))
            {
                Console.Error.WriteLine("[GameServer] no data file for " + path + " (" + file + ")");
                return Encode(ErrorReply("errors.api.notfound"));
            }
            Console.Error.WriteLine("[GameServer] " + path);
            JSONNode reply = JSON.Parse(File.ReadAllText(file, Encoding.UTF8));
            reply["time"] = new JSONData(Now());
            JSONNode data = reply["data"];
            if (data != null)
            {
                data = Fill(data, requestData ?? new JSONClass(), PvP.Url);
                if (requestData != null)
                {
                    foreach (JSONNode field in reply[ECHO_KEY].Childs)
                    {
                        if (requestData[field.Value] != null) { data[field.Value] = requestData[field.Value]; }
                    }
                }
                ByRequest(path, requestNode, data);
                reply["data"] = data;
            }
            reply.Remove(ECHO_KEY);
            return Encode(reply);
        }

        /// <summary>
        /// The few answers that depend on who asks: each new device (/auth/uuid) gets its own user
        /// id, its session (/auth/session) and user data (/member/getuserdata) carry that id, and
        /// /pvpbattle/quicksearch pairs two searching users (the first gets a ticket and no
        /// opponent until a second one searches); a gacha draw gives as many cards as asked for.
        /// A device made while REVERSID_NEW_PLAYER=1 is a new member (is_new_member) whose first
        /// play starts at INTRO; its steps advance it (see FirstPlayStep) and each reply of such a
        /// user carries its firstplay_status, as AppAPI reads it from any reply.
        /// </summary>
        private void ByRequest(string path, JSONNode requestNode, JSONNode data)
        {
            lock (mUsers)
            {
                string session = requestNode != null ? requestNode["session"].Value : null;
                string me = null;
                if (!string.IsNullOrEmpty(session) && session.StartsWith(SESSION_PREFIX, StringComparison.Ordinal))
                {
                    me = session.Substring(SESSION_PREFIX.Length);
                }
                switch (path)
                {
                    case "/auth/uuid":
                        {
                            string id = (data["user_id"].AsInt + mUsers.Count).ToString();
                            mUsers.Add(id);
                            data["user_id"] = new JSONData(long.Parse(id));
                            data["uuid"] = UUID_PREFIX + id;
                            if (Environment.GetEnvironmentVariable(NEW_PLAYER_SETTING) == "1")
                            {
                                data["is_new_member"] = new JSONData(true);
                            }
                            if (data["is_new_member"].AsBool)
                            {
                                mFirstPlay[id] = FirstPlayStatus.INTRO;
                            }
                        }
                        break;
                    case "/auth/session":
                        {
                            string uuid = data["uuid"].Value;
                            if (uuid != null && uuid.StartsWith(UUID_PREFIX, StringComparison.Ordinal))
                            {
                                string id = uuid.Substring(UUID_PREFIX.Length);
                                data["user_id"] = new JSONData(long.Parse(id));
                                data["session"] = SESSION_PREFIX + id;
                            }
                        }
                        break;
                    case "/member/getuserdata":
                        if (me != null) { data["user_id"] = me; }
                        break;
                    case "/gacha/gold":
                    case "/gacha/eventcoin":
                    case "/gacha/vc":
                        {
                            // As many cards as asked for, taken in turn from the file's cards.
                            int times = requestNode != null ? requestNode["data"]["times"].AsInt : 0;
                            JSONNode cards = data["card"];
                            if (times > 0 && cards != null && cards.Count > 0)
                            {
                                var drawn = new JSONArray();
                                for (int i = 0; i < times; i++) { drawn.Add(JSON.Parse(cards[i % cards.Count].ToString())); }
                                data["card"] = drawn;
                            }
                        }
                        break;
                    case "/pvpbattle/quicksearch":
                        {
                            string opponent;
                            if (me != null && mMatched.TryGetValue(me, out opponent))
                            {
                                mMatched.Remove(me);
                            }
                            else if (mWaiting != null && mWaiting != me)
                            {
                                opponent = mWaiting;
                                mMatched[mWaiting] = me;
                                mWaiting = null;
                            }
                            else
                            {
                                mWaiting = me;
                                opponent = null;
                            }
                            if (opponent == null)
                            {
                                data.Remove("user_id");
                            }
                            else
                            {
                                data["user_id"] = opponent;
                            }
                        }
                        break;
                }
                FirstPlayStatus status;
                if (me != null && mFirstPlay.TryGetValue(me, out status))
                {
                    FirstPlayStatus next = FirstPlayStep(path, requestNode != null ? requestNode["data"] : null, status);
                    if (next > status) { mFirstPlay[me] = status = next; }
                    data[FIRST_PLAY_KEY] = new JSONData((int)status);
                }
            }
        }

        /// <summary>
        /// The status a first-play step leads to: each FirstPlayLogId that ends a step moves to the
        /// next FirstPlayStatus (the intro, its battle, the tribe test, the first battles one by
        /// one, the whole first play); the first gacha's draw leads to the name, the name to the end.
        /// </summary>
        private static FirstPlayStatus FirstPlayStep(string path, JSONNode requestData, FirstPlayStatus status)
        {
            switch (path)
            {
                case "/member/firstplaylog":
                    switch ((FirstPlayLogId)requestData["log_id"].AsInt)
                    {
                        case FirstPlayLogId.INTRO_END:
                        case FirstPlayLogId.OPENING_SKIP: return FirstPlayStatus.INTRO_BATTLE;
                        case FirstPlayLogId.INTRO_BATTLE_END: return FirstPlayStatus.TRIBE_TEST;
                        case FirstPlayLogId.TRIBE_TEST_END: return FirstPlayStatus.FIRST_BATTLE_START;
                        case FirstPlayLogId.FIRST_BATTLE_START: return FirstPlayStatus.FIRST_BATTLE_1;
                        case FirstPlayLogId.FIRST_BATTLE_1: return FirstPlayStatus.FIRST_BATTLE_2;
                        case FirstPlayLogId.FIRST_BATTLE_2: return FirstPlayStatus.FIRST_BATTLE_3;
                        case FirstPlayLogId.FIRST_BATTLE_3: return FirstPlayStatus.FIRST_BATTLE_4;
                        case FirstPlayLogId.FIRST_BATTLE_4: return FirstPlayStatus.GACHA;
                        case FirstPlayLogId.FIRST_PLAY_END: return FirstPlayStatus.COMPLETED;
                    }
                    break;
                case "/gacha/vc":
                    if (status == FirstPlayStatus.GACHA) { return FirstPlayStatus.REGIST_USER_NAME; }
                    break;
                case "/member/changename":
                    if (status == FirstPlayStatus.REGIST_USER_NAME) { return FirstPlayStatus.COMPLETED; }
                    break;
            }
            return status;
        }

        /// <summary>The form's data=<hex> (or plain JSON), decoded with the project's AESUtils.</summary>
        private static JSONNode ReadRequest(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.ASCII))
            {
                body = reader.ReadToEnd();
            }
            string value = null;
            foreach (var pair in body.Split('&'))
            {
                if (pair.StartsWith("data=", StringComparison.Ordinal))
                {
                    value = pair.Substring("data=".Length);
                }
            }
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (!value.StartsWith("{", StringComparison.Ordinal))
            {
                AESUtils.ToDecodeAndUnzip(ref value);
            }
            return JSON.Parse(value);
        }

        /// <summary>Replaces the "@request.", "@now" and "@ws" strings of the data file.</summary>
        private static JSONNode Fill(JSONNode node, JSONNode requestData, string socketUrl)
        {
            if (node is JSONClass)
            {
                var result = new JSONClass();
                foreach (var key in node.Keys)
                {
                    result[key] = Fill(node[key], requestData, socketUrl);
                }
                return result;
            }
            if (node is JSONArray)
            {
                var result = new JSONArray();
                foreach (JSONNode child in node.Childs)
                {
                    result.Add(Fill(child, requestData, socketUrl));
                }
                return result;
            }
            string text = node.Value;
            if (text != null && text.StartsWith(SOCKET_MARK, StringComparison.Ordinal))
            {
                return new JSONData(socketUrl + text.Substring(SOCKET_MARK.Length));
            }
            if (text != null && text.StartsWith(REQUEST_MARK, StringComparison.Ordinal))
            {
                JSONNode posted = requestData[text.Substring(REQUEST_MARK.Length)];
                return posted ?? new JSONData(string.Empty);
            }
            if (text != null && text.StartsWith(NOW_MARK, StringComparison.Ordinal))
            {
                double offset = 0;
                if (text.Length > NOW_MARK.Length)
                {
                    double.TryParse(text.Substring(NOW_MARK.Length), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out offset);
                }
                return new JSONData(Now() + offset);
            }
            return node;
        }

        private static JSONNode ErrorReply(string status)
        {
            var reply = new JSONClass();
            reply["status"] = status;
            reply["time"] = new JSONData(Now());
            var version = new JSONClass();
            version["required"] = "2.9.4";
            version["latest"] = "2.9.4";
            reply["app_version"] = version;
            reply["data"] = new JSONClass();
            return reply;
        }

        private static string Encode(JSONNode reply)
        {
            string text = reply.ToString();
            AESUtils.ToZipAndEncode(ref text);
            return text;
        }

        private static double Now()
        {
            return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }
    }
}
