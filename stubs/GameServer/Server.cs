// Stand-in for the game's server (not the real server's code): an HTTP listener on 127.0.0.1 that
// answers each API path (POST /api<path>, form body data=<hex>) with the data file of that path,
// <dataDir><path>.txt, the same files AppAPI.LoadDebugJSON reads in WITHOUT_ACCOUNT mode. Requests
// and replies go through the project's own AESUtils (zip + AES with the REVERSID_AES_KEY key).
// A data file's top-level "echo" array names request data fields copied into the reply's data (so a
// saved deck, a new name or a received gift comes back as posted); a top-level "by": {"field": F,
// "cases": {VALUE: {...}}} merges the case whose key is the request's field F over data; a string "@request.NAME" becomes
// the request's field NAME, "@now", "@now+MS" or "@now-MS" the server's time in Unix milliseconds
// (plus/minus MS), "@ws/play" or "@ws/live" the PvP socket servers' URL (Relay); "time" is set to now.
// ("echo" and plain times keep a file readable as it stands, as the WITHOUT_ACCOUNT mode reads it.) A few paths
// depend on the request (see ByRequest): a user id per new device, quick-search pairing, gacha draws,
// a card's detail, power-up and sale from the card box of deck/list, coin-shop cards bought from the
// shop's card list, and a new player's first-play
// progress (REVERSID_NEW_PLAYER=1: a new device is a new member). GET /assets/<platform>/... is the
// asset server: the manifest's hash, the manifest (assets/manifest.txt: the sound banks) and blank bundles.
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
        private const string ASSET_ROOT = "/assets";
        private const string ECHO_KEY = "echo";
        private const string BY_KEY = "by";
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
        private readonly HashSet<string> mMatched = new HashSet<string>();
        private readonly Dictionary<string, string> mWaiting = new Dictionary<string, string>();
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
            if (path.StartsWith(ASSET_ROOT + "/", StringComparison.Ordinal))
            {
                // The asset server: the manifest's hash, the manifest bundle (its list of bundles, a
                // line each, from the data folder's assets/manifest.txt) and each other bundle as a
                // blank placeholder (the art is missing; the Unity stand-in gives blank assets from it).
                Console.Error.WriteLine("[GameServer] asset " + path);
                string[] parts = path.Split('/');
                string manifest = Path.Combine(mDataDir, "assets", "manifest.txt");
                if (path.EndsWith("/manifesthash", StringComparison.Ordinal)) { return "1"; }
                if (parts.Length == 4 && parts[2] == parts[3] && File.Exists(manifest)) { return File.ReadAllText(manifest, Encoding.UTF8); }
                return path;
            }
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
                    JSONClass chosen = reply[BY_KEY]["cases"][requestData[reply[BY_KEY]["field"].Value].Value] as JSONClass;
                    if (chosen != null)
                    {
                        foreach (var key in chosen.Keys) { data[key] = Fill(chosen[key], requestData, PvP.Url); }
                    }
                }
                ByRequest(path, requestNode, data);
                reply["data"] = data;
            }
            reply.Remove(ECHO_KEY);
            reply.Remove(BY_KEY);
            return Encode(reply);
        }

        /// <summary>
        /// The few answers that depend on who asks: each new device (/auth/uuid) gets its own user
        /// id, its session (/auth/session) and user data (/member/getuserdata) carry that id, and
        /// /pvpbattle/quicksearch (and each other matching) pairs two searching users (the first gets
        /// a ticket and no opponent until a second one searches); a gacha draw gives as many cards as asked for.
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
                    case "/cardbox/detail":
                        {
                            // The card's skills as the box holds them.
                            JSONNode card = BoxCard(requestNode["data"]["card_uqid"].Value);
                            if (card != null)
                            {
                                if (card["skill1"] != null) { data["skill1"] = card["skill1"]; }
                                if (card["skill2"] != null) { data["skill2"] = card["skill2"]; }
                            }
                        }
                        break;
                    case "/cardbox/powerup":
                        {
                            // The base card of the box with the exp and plus values the materials give.
                            JSONNode request = requestNode["data"];
                            JSONNode card = BoxCard(request["base_card_uqid"].Value);
                            if (card != null)
                            {
                                data["exp_before"].AsInt = card["exp"].AsInt;
                                card["exp"].AsInt += request["exp"].AsInt;
                                data["exp_after"].AsInt = card["exp"].AsInt;
                                data["hp_plus_before"].AsInt = card["hp_plus"].AsInt;
                                card["hp_plus"].AsInt += request["add_hp_plus"].AsInt;
                                data["hp_plus_after"].AsInt = card["hp_plus"].AsInt;
                                data["attack_plus_before"].AsInt = card["attack_plus"].AsInt;
                                card["attack_plus"].AsInt += request["add_attack_plus"].AsInt;
                                data["attack_plus_after"].AsInt = card["attack_plus"].AsInt;
                                data["card_after"] = card;
                                data["base_card_uqid"] = request["base_card_uqid"].Value;
                            }
                            data["gold_after"].AsDouble = data["gold_before"].AsDouble - request["gold"].AsDouble;
                        }
                        break;
                    case "/cardbox/sale":
                        {
                            // The gold of the cards sold, at their sale prices in the box.
                            JSONNode sold = requestNode["data"]["card_uqid"];
                            double gold = data["gold_before"].AsDouble;
                            foreach (JSONNode uqid in sold.Count > 0 ? sold.Childs : new[] { sold })
                            {
                                JSONNode card = BoxCard(uqid.Value);
                                if (card != null) { gold += card["sale_price"].AsDouble; }
                            }
                            data["gold_after"].AsDouble = gold;
                        }
                        break;
                    case "/battlecoinshop/buycard":
                    case "/reversecoinshop/buycard":
                        {
                            // The goods asked of the shop's card list, each as many times as asked, for their price.
                            string shop = path.Substring(1, path.IndexOf('/', 1) - 1);
                            string coin = shop == "battlecoinshop" ? "battle_coin" : "reverse_coin";
                            var bought = new JSONArray();
                            double price = 0;
                            foreach (JSONNode asked in requestNode["data"]["card"].Childs)
                            {
                                foreach (JSONNode goods in DataFile(shop + "/cardlist")["card"].Childs)
                                {
                                    if (goods["goods_id"].Value != asked["goods_id"].Value) { continue; }
                                    for (int i = 0; i < asked["buy_count"].AsInt; i++)
                                    {
                                        JSONNode card = JSON.Parse(goods.ToString());
                                        card["card_uqid"] = "b" + goods["goods_id"].Value + "-" + i;
                                        bought.Add(card);
                                    }
                                    price += goods["price"].AsDouble * asked["buy_count"].AsInt;
                                }
                            }
                            data["card"] = bought;
                            data[coin + "_after"].AsDouble = data[coin + "_before"].AsDouble - price;
                        }
                        break;
                    case "/pvpbattle/quicksearch":
                    case "/pvpbattle/custombattle":
                    case "/pvpbattle/classmatch":
                    case "/pvpbattle/colosseum":
                    case "/pvpbattle/cup":
                    case "/pvpbattle/bwmatch":
                        {
                            // Each matching pairs its own searchers.
                            string opponent;
                            string waiting;
                            mWaiting.TryGetValue(path, out waiting);
                            if (me != null && mMatched.Remove(path + " " + me))
                            {
                                // The waiting one is reached by the other's invitation, not by its poll.
                                opponent = null;
                            }
                            else if (waiting != null && waiting != me)
                            {
                                opponent = waiting;
                                mMatched.Add(path + " " + waiting);
                                mWaiting.Remove(path);
                            }
                            else
                            {
                                mWaiting[path] = me;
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
                if (path == "/member/firstplaylog" && requestNode != null && requestNode["data"]["log_id"].AsInt == (int)FirstPlayLogId.TRIBE_TEST_END)
                {
                    // The first deck, made for the tribe chosen: the player's deck 1 as deck/list holds it.
                    var deck = new JSONArray();
                    foreach (JSONNode uqid in DataFile("deck/list")["deck"]["list"][0]["card_uqid"].Childs)
                    {
                        JSONNode card = BoxCard(uqid.Value);
                        if (card != null) { deck.Add(card); }
                    }
                    data["card"] = deck;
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

        /// <summary>
        /// A copy of the card of the player's card box (the box of deck/list's data file, the one
        /// the client shows) with that card_uqid, or null.
        /// </summary>
        private JSONNode BoxCard(string uqid)
        {
            if (string.IsNullOrEmpty(uqid)) { return null; }
            foreach (JSONNode card in DataFile("deck/list")["card_box"]["card"].Childs)
            {
                if (card["card_uqid"].Value == uqid) { return JSON.Parse(card.ToString()); }
            }
            return null;
        }

        /// <summary>The data of a path's data file as it stands (an empty object without the file).</summary>
        private JSONNode DataFile(string path)
        {
            string file = Path.Combine(mDataDir, path + ".txt");
            return File.Exists(file) ? JSON.Parse(File.ReadAllText(file, Encoding.UTF8))["data"] : new JSONClass();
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
