// Stand-in for the game's server (not the real server's code): an HTTP listener on 127.0.0.1 that
// answers each API path (POST /api<path>, form body data=<hex>) with the data file of that path,
// <dataDir><path>.txt, the same files AppAPI.LoadDebugJSON reads in WITHOUT_ACCOUNT mode. Requests
// and replies go through the project's own AESUtils (zip + AES with the REVERSID_AES_KEY key).
// A data file's top-level "echo" array names request data fields copied into the reply's data (so a
// saved deck, a new name or a received gift comes back as posted); a top-level "by": {"field": F,
// "cases": {VALUE: {...}}} merges the case whose key is the request's field F over data; a string "@request.NAME" becomes
// the request's field NAME, "@now", "@now+MS" or "@now-MS" the server's time in Unix milliseconds
// (plus/minus MS), "@today" the game's day (yyyyMMdd), "@ws/play" or "@ws/live" the PvP socket servers' URL (Relay),
// "@server/..." this server's URL; "time" is set to now.
// ("echo" and plain times keep a file readable as it stands, as the WITHOUT_ACCOUNT mode reads it.) A few paths
// depend on the request (see ByRequest): a user id per new device, quick-search pairing, near-battle searchers within a kilometre, gacha draws,
// a card's detail, power-up and sale from the card box of deck/list, coin-shop cards bought from the
// shop's card list, a mission's reward, and a new player's first-play
// progress and first deck (REVERSID_NEW_PLAYER=1: a new device is a new member, its tutorials all ahead); and some keep
// each user's state: the tutorials done, the name and comment, protected cards, cards drawn, bought or
// given, powered up (level, HP and ATK by the exp table and card data), used or sold (gone from the box and decks; the box's
// card counts are those of the cards kept), favourites and helpers, each day's gold and event-coin gacha draws (gacha/list's today_times),
// gifts received (receive-all answers what it took), missions (top/info's and mission/list's badges: the rewards still
// to receive), Othelloto tickets (top/info's too; a spin draws from the current grade's cards), the device-change code, PvP battle numbers and results (each user's battles and wins counted from them), BW match teams, the cup result told, custom battle
// rooms (Server.CustomBattle.cs: their members, their terms to the report, the room battles counted in their rankings, the prize), the box's cards busy while in one of the user's decks and the box limit raised by
// /vc/addcardboxslot for the VC item list's price (Server.CardBox.cs), decks and stored decks (Server.StockDeck.cs), friendships (Server.Friends.cs), Lilia's navigation (Server.Lilia.cs), login days, the day's login bonus given into the gift box (in place of its file's 登入獎勵) and messages given (Server.Home.cs), class match status (Server.ClassMatch.cs), the rankings of each tab, the cup's and BW match's records from
// the battles registered, the colosseum's and the BW teams' friends (Server.Rankings.cs, Server.PvPBattle.cs), a past season's end (Server.Rankings.cs), the quests' stages cleared and opened and their rewards, the tower
// floors' friends who cleared them and the tower ranking (Server.Quest.cs), the gacha's bingo boards and the VC balance
// (Server.Gacha.cs), evolved cards,
// evolution items and currencies (Server.State.cs, which keeps the users' state across restarts), stamina (Server.Stamina.cs), the news read,
// notice settings, stamp sets and login free 10-draws used. GET /assets/<platform>/... is the
// asset server: the manifest's hash, the manifest (assets/manifest.txt: the sound banks, the BW match's art, the exp bar's particle) and blank bundles;
// GET /news the news page (common/getnews's news_url, "@server/news"; also /banner/notice, the notice banner's), made from its news items.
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
    public partial class Server : IDisposable
    {
        private const string API_ROOT = "/api";
        private const string ASSET_ROOT = "/assets";
        private const string ECHO_KEY = "echo";
        private const string BY_KEY = "by";
        private const string REQUEST_MARK = "@request.";
        private const string NOW_MARK = "@now";
        private const string SOCKET_MARK = "@ws";
        private const string SERVER_MARK = "@server";
        private const string TODAY_MARK = "@today";
        private const string NEW_PLAYER_SETTING = "REVERSID_NEW_PLAYER";
        private const string FIRST_PLAY_KEY = "firstplay_status";
        private const string NEWS_PAGE = "/news";
        private const string NOTICE_PAGE = "/banner/notice";

        private readonly HttpListener mListener;
        private readonly string mDataDir;
        private readonly Thread mThread;
        private const string UUID_PREFIX = "uuid-";
        private const string SESSION_PREFIX = "sess-";
        private const string ACTIVATE_PREFIX = "activate-";
        private const int PASSCODE_LENGTH = 8;
        private readonly List<string> mUsers = new List<string>();
        private readonly HashSet<string> mMatched = new HashSet<string>();
        private readonly Dictionary<string, string> mWaiting = new Dictionary<string, string>();
        private readonly Dictionary<string, FirstPlayStatus> mFirstPlay = new Dictionary<string, FirstPlayStatus>();
        private const string BATTLE_NO_PREFIX = "pvp-";
        private const int MISSION_ACHIEVED = 2;
        private const int MISSION_REWARDED = 3;
        // The helper's elements as /cardbox/sethelper numbers them (1, 2, 3) and the user data names them.
        private static readonly string[] HELPER_ELEMENTS = { "god", "evil", "dragon" };
        // Each user's state, keyed by the user id (with " " and the item's id where one user has many).
        private readonly Dictionary<string, JSONNode> mReceived = new Dictionary<string, JSONNode>();
        private readonly Dictionary<string, string> mPasscodes = new Dictionary<string, string>();
        private readonly Dictionary<string, JSONClass> mProfiles = new Dictionary<string, JSONClass>();
        private readonly Dictionary<string, string> mTutorials = new Dictionary<string, string>();
        private readonly Dictionary<string, int> mMissions = new Dictionary<string, int>();
        private readonly Dictionary<string, double> mGiftsReceived = new Dictionary<string, double>();
        private readonly HashSet<string> mProtected = new HashSet<string>();
        private readonly HashSet<string> mUnprotected = new HashSet<string>();
        private readonly Dictionary<string, string> mPvPResults = new Dictionary<string, string>();
        // Each side's game record of a PvP battle, by the battle's number and the user.
        private readonly Dictionary<string, string> mPvPRecords = new Dictionary<string, string>();
        // The BW match team each user joined, keyed by the user id and the match id.
        private readonly Dictionary<string, string> mBWTeams = new Dictionary<string, string>();
        // The users told the cup result (top/info's cup_result) already.
        private readonly HashSet<string> mCupResultsTold = new HashSet<string>();
        // Who searches near battles: the user's last /pvpbattle/nearsearch (lat, lon, pvp_group) and its time.
        // A new player's first deck (the tribe test's), its deck 1.
        private readonly Dictionary<string, JSONNode> mFirstDecks = new Dictionary<string, JSONNode>();
        private readonly Dictionary<string, JSONNode> mNear = new Dictionary<string, JSONNode>();
        // Who has read the news (/news/check) and been given the inbox's messages; each user's
        // notice settings ("user card_id": the time set), stamp sets, and login free 10-draws used ("user gacha_id").
        private readonly HashSet<string> mNewsRead = new HashSet<string>();
        private readonly HashSet<string> mMessagesGiven = new HashSet<string>();
        private readonly Dictionary<string, double> mNotices = new Dictionary<string, double>();
        private readonly Dictionary<string, JSONNode> mStampSets = new Dictionary<string, JSONNode>();
        private readonly Dictionary<string, int> mFreeDrawsUsed = new Dictionary<string, int>();
        private const double NEAR_METRES = 1000;
        private const double NEAR_KEEP_MS = 60000;
        private int mPvPBattles;
        private readonly Random mRandom = new Random();

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        private Server(int port, string dataDir, string stateDir)
        {
            Port = port;
            mDataDir = dataDir;
            LoadState(stateDir);
            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            PvP = Relay.Start(0);
            mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            mThread.Start();
        }

        /// <summary>
        /// Starts answering on http://127.0.0.1:PORT/ from the data files of dataDir
        /// (the _DummyAPI folder); port 0 takes a free port (see Url). Dispose() stops it. The users'
        /// state is kept in the folder stateDir across restarts (null: in memory only).
        /// </summary>
        public static Server Start(int port, string dataDir, string stateDir = null)
        {
            return new Server(port == 0 ? FreePort() : port, dataDir, stateDir);
        }

        /// <summary>The PvP socket servers (Relay), started with the HTTP server.</summary>
        public Relay PvP { get; private set; }

        /// <summary>
        /// Raised for each API request, before its answer is made: the path (without /api) and the
        /// request's data (an empty object when it has none). Raised on the server's threads.
        /// </summary>
        public static event Action<string, JSONNode> Requested;

        /// <summary>Raised for each API answer with data: the path (without /api) and the reply's data as sent.</summary>
        public static event Action<string, JSONNode> Replied;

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
            if (path == NEWS_PAGE || path == NOTICE_PAGE)
            {
                // The news page (common/getnews's news_url, the notice banner's url): the news items, latest first.
                var page = new StringBuilder("<html><body>");
                var items = new List<JSONNode>(DataFile("common/getnews")["news"].Childs);
                items.Sort((a, b) => b["from_time"].AsDouble.CompareTo(a["from_time"].AsDouble));
                foreach (JSONNode item in items)
                {
                    page.Append("<h2>" + WebUtility.HtmlEncode(item["title"].Value) + "</h2><p>" + WebUtility.HtmlEncode(item["body"].Value) + "</p>");
                }
                Console.Error.WriteLine("[GameServer] news page");
                return page.Append("</body></html>").ToString();
            }
            if (path.StartsWith(API_ROOT + "/", StringComparison.Ordinal))
            {
                path = path.Substring(API_ROOT.Length);
            }
            JSONNode requestNode = ReadRequest(request);
            JSONNode requestData = requestNode != null ? requestNode["data"] : null;
            var requested = Requested;
            if (requested != null) { requested(path, requestData ?? new JSONClass()); }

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
                string error = ByRequest(path, requestNode, data);
                lock (mUsers) { SaveState(); }
                if (error != null) { return Encode(ErrorReply(error)); }
                reply["data"] = data;
                var replied = Replied;
                if (replied != null) { replied(path, data); }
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
        /// user carries its firstplay_status, as AppAPI reads it from any reply. Gives the error status
        /// the server answers instead (e.g. "errors.custombattle.nosuchid"), or null.
        /// </summary>
        private string ByRequest(string path, JSONNode requestNode, JSONNode data)
        {
            lock (mUsers)
            {
                string session = requestNode != null ? requestNode["session"].Value : null;
                string me = null;
                if (!string.IsNullOrEmpty(session) && session.StartsWith(SESSION_PREFIX, StringComparison.Ordinal))
                {
                    me = session.Substring(SESSION_PREFIX.Length);
                }
                int[] counts = CurrenciesBefore(me, data);
                if (path.StartsWith(CUSTOM_BATTLE_ROOT, StringComparison.Ordinal))
                {
                    string error = CustomBattle(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                    if (error != null) { return error; }
                }
                if (path.StartsWith(STOCK_DECK_ROOT, StringComparison.Ordinal) || path.StartsWith("/deck/", StringComparison.Ordinal) || path == "/battle/deck")
                {
                    string error = Decks(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                    if (error != null) { return error; }
                }
                string refused = Friends(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                if (refused != null) { return refused; }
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
                                mTutorials[id] = string.Empty;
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
                                mLastLogins[id] = Now();
                            }
                        }
                        break;
                    case "/member/getuserdata":
                        if (me != null) { data["user_id"] = me; }
                        Profile(me, data);
                        if (me != null && mTutorials.ContainsKey(me)) { data["tutorial_status"] = mTutorials[me]; }
                        if (mNewsRead.Contains(me ?? string.Empty)) { data["summary"]["news_update"].AsBool = false; }
                        {
                            // The favourites and helpers the user set, of the cards still in the box.
                            JSONNode favorites;
                            if (mFavorites.TryGetValue(me ?? string.Empty, out favorites))
                            {
                                var cards = new JSONArray();
                                foreach (JSONNode uqid in favorites.Childs)
                                {
                                    JSONNode card = BoxCard(uqid.Value, me);
                                    if (card != null) { cards.Add(card); }
                                }
                                data["favorite"] = cards;
                            }
                            foreach (string element in HELPER_ELEMENTS)
                            {
                                string uqid;
                                JSONNode card = mHelpers.TryGetValue(me + " " + element, out uqid) ? BoxCard(uqid, me) : null;
                                if (card != null) { data["helper"][element] = card; }
                            }
                        }
                        break;
                    case "/cardbox/setfavorite":
                        mFavorites[me ?? string.Empty] = JSON.Parse(requestNode["data"]["favorite_card_uqid"].ToString());
                        break;
                    case "/cardbox/sethelper":
                        mHelpers[me + " " + HELPER_ELEMENTS[requestNode["data"]["element"].AsInt - 1]] = requestNode["data"]["card_uqid"].Value;
                        break;
                    case "/news/check":
                        mNewsRead.Add(me ?? string.Empty);
                        break;
                    case "/member/message":
                        // The inbox's messages are each given once per user, and kept for its history.
                        if (!mMessagesGiven.Add(me ?? string.Empty)) { data["message"] = new JSONArray(); }
                        else { mMessageHistory[me ?? string.Empty] = JSON.Parse(data["message"].ToString()); }
                        break;
                    case "/member/messagehistlist":
                    case "/member/messagehistdesc":
                        {
                            string error = MessageHistory(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                            if (error != null) { return error; }
                        }
                        break;
                    case "/member/loginbonus":
                        LoginStreak(me, data);
                        break;
                    case "/notification/list":
                    case "/notification/detail":
                    case "/notification/setnotification":
                        {
                            // The notice cards of the list, each with the time the user set its notice (0: none).
                            JSONNode request = requestNode != null ? requestNode["data"] : new JSONClass();
                            if (path == "/notification/setnotification")
                            {
                                if (request["notification"].AsBool) { mNotices[me + " " + request["card_id"].Value] = Now(); }
                                else { mNotices[me + " " + request["card_id"].Value] = 0; }
                            }
                            JSONNode cards = Fill(DataFile("notification/list")["notification_card"], new JSONClass(), PvP.Url);
                            int set = 0;
                            JSONNode asked = null;
                            foreach (JSONNode card in cards.Childs)
                            {
                                double time;
                                if (mNotices.TryGetValue(me + " " + card["card_id"].Value, out time)) { card["set_time"] = new JSONData(time); }
                                if (card["set_time"].AsDouble > 0) { set++; }
                                if (card["card_id"].Value == request["card_id"].Value) { asked = card; }
                            }
                            if (path != "/notification/list" && asked == null) { return "errors.card.nocard"; }
                            if (path == "/notification/list") { data["notification_card"] = cards; }
                            if (path == "/notification/detail") { foreach (var key in ((JSONClass)asked).Keys) { data[key] = asked[key]; } }
                            data["notification_set_count"].AsInt = set;
                        }
                        break;
                    case "/stamp/save":
                        mStampSets[me ?? string.Empty] = JSON.Parse(requestNode["data"]["stamp_set"].ToString());
                        break;
                    case "/stamp/list":
                        {
                            JSONNode kept;
                            if (mStampSets.TryGetValue(me ?? string.Empty, out kept)) { data["stamp_set"] = JSON.Parse(kept.ToString()); }
                        }
                        break;
                    case "/gacha/list":
                        foreach (JSONNode gacha in data["gacha"].Childs)
                        {
                            // The login free 10-draws less those the user has made.
                            int used;
                            if (gacha["login_eleven_free_count"] != null && mFreeDrawsUsed.TryGetValue(me + " " + gacha["gacha_id"].Value, out used))
                            {
                                gacha["login_eleven_free_count"].AsInt = Math.Max(0, gacha["login_eleven_free_count"].AsInt - used);
                            }
                            // The draws the user made today (of gold and event coins).
                            if (gacha["today_times"] != null && mDraws.TryGetValue(me + " " + gacha["gacha_id"].Value + " " + Today(), out used)) { gacha["today_times"].AsInt = used; }
                        }
                        break;
                    case "/member/tutorialprogress":
                        {
                            // The user's flag of that tutorial (tutorial_no n: the n-th character) set to the value sent.
                            string flags;
                            if (!mTutorials.TryGetValue(me ?? string.Empty, out flags)) { flags = DataFile("member/getuserdata")["tutorial_status"].Value; }
                            int index = requestNode["data"]["tutorial_no"].AsInt - 1;
                            string value = requestNode["data"]["value"].Value;
                            if (index >= 0 && value.Length > 0)
                            {
                                flags = flags.PadRight(index + 1, '0');
                                flags = flags.Substring(0, index) + value[0] + flags.Substring(index + 1);
                            }
                            mTutorials[me ?? string.Empty] = flags;
                            data["tutorial_status"] = flags;
                        }
                        break;
                    case "/member/changename":
                    case "/member/changecomment":
                        {
                            // The name or comment kept for the user's data from now on.
                            string field = path == "/member/changename" ? "user_name" : "user_comment";
                            var profile = new JSONClass();
                            Profile(me, profile);
                            profile[field] = requestNode["data"][field].Value;
                            mProfiles[me ?? string.Empty] = profile;
                        }
                        break;
                    case "/mission/list":
                        foreach (var type in ((JSONClass)data).Keys)
                        {
                            foreach (JSONNode mission in data[type]["mission"].Childs) { MissionState(me, type, mission); }
                            data[type]["badge"].AsInt = Rewards(me, type);
                        }
                        break;
                    case "/mission/clearmission":
                        {
                            // The mission asked (a page it links to was opened) is achieved, for this user from now on.
                            JSONNode mission = Mission(requestNode["data"]);
                            if (mission == null) { return "errors.mission.invalidmissionid"; }
                            mMissions[me + " " + requestNode["data"]["type"].Value + " " + mission["id"].Value] = MISSION_ACHIEVED;
                            MissionState(me, requestNode["data"]["type"].Value, mission);
                            data["mission"] = mission;
                        }
                        break;
                    case "/mission/receivereward":
                        {
                            // The asked mission's reward (mission/list's) added to what the user had; an achieved mission only, once.
                            JSONNode request = requestNode["data"];
                            JSONNode mission = Mission(request);
                            if (mission == null) { return "errors.mission.invalidmissionid"; }
                            MissionState(me, request["type"].Value, mission);
                            if (mission["status"].AsInt != MISSION_ACHIEVED) { return "errors.mission.invalidstatus"; }
                            mMissions[me + " " + request["type"].Value + " " + mission["id"].Value] = MISSION_REWARDED;
                            var keys = new List<string>(((JSONClass)data).Keys);
                            foreach (string key in keys)
                            {
                                if (key.EndsWith("_before", StringComparison.Ordinal)) { data[key.Substring(0, key.Length - "_before".Length) + "_after"] = JSON.Parse(data[key].ToString()); }
                            }
                            string reward = mission["reward"]["reward_type"].Value.ToLower();
                            if (data[reward + "_before"] == null && DataFile("member/getuserdata")[reward] != null)
                            {
                                data[reward + "_before"].AsDouble = Has(me, reward);
                            }
                            if (data[reward + "_before"] != null)
                            {
                                data[reward + "_after"].AsDouble = data[reward + "_before"].AsDouble + mission["reward"]["amount"].AsDouble;
                            }
                        }
                        break;
                    case "/cardbox/protect":
                        {
                            // Kept for the user: the box gives the card the flag "protect" until it is switched off.
                            string key = me + " " + requestNode["data"]["card_uqid"].Value;
                            if (requestNode["data"]["switch"].Value == "true") { mProtected.Add(key); } else { mProtected.Remove(key); mUnprotected.Add(key); }
                        }
                        break;
                    case "/deck/list":
                    case "/cardbox/list":
                        {
                            // The box as the user has it (Box); the decks without the cards used or sold.
                            var box = new JSONArray();
                            foreach (JSONNode card in Box(me, path == "/deck/list" ? data["card_box"]["card"] : data["card"])) { box.Add(card); }
                            if (path == "/deck/list") { data["card_box"]["card"] = box; } else { data["card"] = box; }
                            foreach (JSONNode deck in data["deck"]["list"].Childs)
                            {
                                var kept = new JSONArray();
                                foreach (JSONNode uqid in deck["card_uqid"].Childs) { if (!mGone.Contains(me + " " + uqid.Value)) { kept.Add(uqid); } }
                                deck["card_uqid"] = kept;
                            }
                        }
                        foreach (JSONNode card in (path == "/deck/list" ? data["card_box"]["card"] : data["card"]).Childs)
                        {
                            string key = me + " " + card["card_uqid"].Value;
                            if (mProtected.Contains(key)) { card["flag"] = "protect"; }
                            else if (mUnprotected.Contains(key) && card["flag"].Value == "protect") { card["flag"] = string.Empty; }
                        }
                        break;
                    case "/giftbox/list":
                        {
                            // The gifts the user has not received yet.
                            var left = new JSONArray();
                            foreach (JSONNode gift in Gifts(me, data["gift_box"]).Childs)
                            {
                                if (!mGiftsReceived.ContainsKey(me + " " + gift["gift_id"].Value)) { left.Add(gift); }
                            }
                            data["gift_box"] = left;
                            data["total_count"].AsInt = left.Count;
                        }
                        break;
                    case "/top/info":
                        {
                            // The home's gift badge: the gifts the user has not received yet.
                            int waiting = 0;
                            foreach (JSONNode gift in Gifts(me, DataFile("giftbox/list")["gift_box"]).Childs)
                            {
                                if (!mGiftsReceived.ContainsKey(me + " " + gift["gift_id"].Value)) { waiting++; }
                            }
                            data["gift_box"]["badge"].AsInt = waiting;
                            // The mission badge: the rewards still to receive; the Othelloto tickets the user has.
                            int rewards = 0;
                            foreach (var type in ((JSONClass)DataFile("mission/list")).Keys) { rewards += Rewards(me, type); }
                            data["mission"]["badge"].AsInt = rewards;
                            data["othelloto"]["othelloto_ticket"].AsDouble = Has(me, "othelloto_ticket");
                            // The cup result is told once, at the user's first home after its first play.
                            FirstPlayStatus playing;
                            bool firstPlay = me != null && mFirstPlay.TryGetValue(me, out playing) && playing != FirstPlayStatus.COMPLETED;
                            if (firstPlay || !mCupResultsTold.Add(me ?? string.Empty)) { data.Remove("cup_result"); }
                        }
                        break;
                    case "/giftbox/histlist":
                        {
                            // The gifts the user received here, latest first, then the file's history.
                            var received = new List<JSONNode>();
                            foreach (JSONNode gift in Gifts(me, DataFile("giftbox/list")["gift_box"]).Childs)
                            {
                                double time;
                                if (mGiftsReceived.TryGetValue(me + " " + gift["gift_id"].Value, out time))
                                {
                                    JSONNode opened = Fill(gift, new JSONClass(), PvP.Url);
                                    opened.Remove("expire_time");
                                    opened["is_new"].AsBool = false;
                                    opened["open_time"] = new JSONData(time);
                                    received.Add(opened);
                                }
                            }
                            received.Sort((a, b) => b["open_time"].AsDouble.CompareTo(a["open_time"].AsDouble));
                            var history = new JSONArray();
                            foreach (JSONNode gift in received) { history.Add(gift); }
                            foreach (JSONNode gift in data["gift_box"].Childs) { history.Add(gift); }
                            data["gift_box"] = history;
                            data["total_count"].AsInt = history.Count;
                        }
                        break;
                    case "/giftbox/receive":
                    case "/giftbox/receiveall":
                        {
                            // The gifts asked for (one, or all but the excluded kind) leave the box; their rewards are added.
                            JSONNode request = requestNode["data"];
                            var taken = new List<JSONNode>();
                            foreach (JSONNode gift in Gifts(me, DataFile("giftbox/list")["gift_box"]).Childs)
                            {
                                if (mGiftsReceived.ContainsKey(me + " " + gift["gift_id"].Value)) { continue; }
                                if (path == "/giftbox/receive" ? gift["gift_id"].Value == request["gift_id"].Value : gift["reward_type"].Value != request["exclude"].Value) { taken.Add(gift); }
                            }
                            if (path == "/giftbox/receive" && taken.Count == 0) { return "errors.receivegift.nosuchgiftid"; }
                            if (path == "/giftbox/receiveall")
                            {
                                // What was taken (at most the count asked); nothing taken: no message, the game shows the box as it is.
                                int left = 0;
                                foreach (JSONNode gift in Gifts(me, DataFile("giftbox/list")["gift_box"]).Childs) { if (!mGiftsReceived.ContainsKey(me + " " + gift["gift_id"].Value)) { left++; } }
                                if (request["count"].AsInt > 0 && taken.Count > request["count"].AsInt) { taken.RemoveRange(request["count"].AsInt, taken.Count - request["count"].AsInt); }
                                if (taken.Count == 0) { data.Remove("title"); data.Remove("message"); }
                                else if (taken.Count < left) { data["message"] = "已領取" + taken.Count + "件禮物。"; }
                            }
                            var keys = new List<string>(((JSONClass)data).Keys);
                            foreach (string key in keys)
                            {
                                if (key.EndsWith("_before", StringComparison.Ordinal)) { data[key.Substring(0, key.Length - "_before".Length) + "_after"] = JSON.Parse(data[key].ToString()); }
                            }
                            var cards = new JSONArray();
                            foreach (JSONNode gift in taken)
                            {
                                mGiftsReceived[me + " " + gift["gift_id"].Value] = Now();
                                string reward = gift["reward_type"].Value.ToLower();
                                if (reward == "card")
                                {
                                    foreach (JSONNode card in DataFile("common/getcarddata")["card_master"].Childs)
                                    {
                                        if (card["card_id"].Value != gift["id"].Value) { continue; }
                                        for (int i = 0; i < gift["amount"].AsInt; i++)
                                        {
                                            JSONNode copy = JSON.Parse(card.ToString());
                                            copy["card_uqid"] = "gift" + gift["gift_id"].Value + "-" + i;
                                            cards.Add(copy);
                                        }
                                    }
                                    continue;
                                }
                                if (data[reward + "_before"] == null && DataFile("member/getuserdata")[reward] != null)
                                {
                                    data[reward + "_before"].AsDouble = Has(me, reward);
                                    data[reward + "_after"].AsDouble = Has(me, reward);
                                }
                                if (data[reward + "_after"] != null) { data[reward + "_after"].AsDouble += gift["amount"].AsDouble; }
                            }
                            if (cards.Count > 0)
                            {
                                data["card"] = cards;
                                Receive(me, cards);
                            }
                        }
                        break;
                    case "/auth/passcode":
                        {
                            // A new code for the asker's account; a device that gives it (/auth/adddevice) takes the account over.
                            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
                            var code = new StringBuilder();
                            for (int i = 0; i < PASSCODE_LENGTH; i++) { code.Append(letters[mRandom.Next(letters.Length)]); }
                            if (me != null) { data["user_id"] = me; }
                            data["passcode"] = code.ToString();
                            mPasscodes[me ?? string.Empty] = code.ToString();
                        }
                        break;
                    case "/auth/adddevice":
                        {
                            JSONNode request = requestNode["data"];
                            if (request["passcode"] != null)
                            {
                                string issued;
                                if (!mPasscodes.TryGetValue(request["user_id"].Value, out issued) || issued != request["passcode"].Value)
                                {
                                    return "errors.adddevice.invalidpasscode";
                                }
                                mPasscodes.Remove(request["user_id"].Value);
                                data["activate_token"] = ACTIVATE_PREFIX + request["user_id"].Value;
                            }
                        }
                        break;
                    case "/auth/activatedevice":
                        {
                            // The device given an account's token becomes that account's device.
                            string token = requestNode["data"]["activate_token"].Value;
                            if (token.StartsWith(ACTIVATE_PREFIX, StringComparison.Ordinal))
                            {
                                string id = token.Substring(ACTIVATE_PREFIX.Length);
                                data["user_id"] = new JSONData(long.Parse(id));
                                data["uuid"] = UUID_PREFIX + id;
                                data["session"] = SESSION_PREFIX + id;
                            }
                        }
                        break;
                    case "/gacha/gold":
                    case "/gacha/eventcoin":
                    case "/gacha/vc":
                        {
                            // As many cards as asked for, taken in turn from the file's cards, for the gacha's price (gacha/list's, VC: as asked) a draw.
                            int times = requestNode != null ? requestNode["data"]["times"].AsInt : 0;
                            JSONNode cards = data["card"];
                            if (times > 0 && cards != null && cards.Count > 0)
                            {
                                var drawn = new JSONArray();
                                for (int i = 0; i < times; i++) { drawn.Add(JSON.Parse(cards[i % cards.Count].ToString())); }
                                data["card"] = drawn;
                            }
                            string coin = path == "/gacha/gold" ? "gold" : path == "/gacha/vc" ? "vc" : "event_coin";
                            double price = coin == "vc" ? requestNode["data"]["vc_count"].AsDouble : 0;
                            foreach (JSONNode gacha in DataFile("gacha/list")["gacha"].Childs)
                            {
                                if (coin != "vc" && gacha["gacha_id"].Value == requestNode["data"]["gacha_id"].Value) { price = gacha["price"].AsDouble * Math.Max(times, 1); }
                            }
                            if (price > Has(me, coin)) { return Short(path, coin); }
                            data[coin + "_before"].AsDouble = Has(me, coin);
                            data[coin + "_after"].AsDouble = Has(me, coin) - price;
                            if (coin == "event_coin") { data["event_coin_id"] = requestNode["data"]["event_coin_id"].Value; }
                            Receive(me, data["card"]);
                            if (coin != "vc")
                            {
                                int drawn;
                                string day = me + " " + requestNode["data"]["gacha_id"].Value + " " + Today();
                                mDraws.TryGetValue(day, out drawn);
                                mDraws[day] = drawn + Math.Max(times, 1);
                            }
                            if (path == "/gacha/vc" && times == 10 && requestNode["data"]["vc_count"].AsInt == 0)
                            {
                                // A free 10-draw: one of the login free draws used.
                                string key = me + " " + requestNode["data"]["gacha_id"].Value;
                                int used;
                                mFreeDrawsUsed.TryGetValue(key, out used);
                                mFreeDrawsUsed[key] = used + 1;
                            }
                        }
                        break;
                    case "/cardbox/evolutioncheck":
                        foreach (JSONNode evolved in data["evolution_card"].Childs)
                        {
                            foreach (JSONNode item in evolved["need_item"].Childs) { item["count"].AsInt = EvoItems(me, item["evoitem_id"].Value); }
                        }
                        break;
                    case "/cardbox/evolution":
                        {
                            // The evolved card takes the base card's place in the user's box; the evolution's items (evolutioncheck's) are used up.
                            JSONNode request = requestNode["data"];
                            foreach (JSONNode evolved in DataFile("cardbox/evolutioncheck")["evolution_card"].Childs)
                            {
                                if (evolved["card_id"].Value != request["evolution_card_id"].Value) { continue; }
                                foreach (JSONNode item in evolved["need_item"].Childs)
                                {
                                    if (EvoItems(me, item["evoitem_id"].Value) < item["need_count"].AsInt) { return "errors.evolutioncard.shortevoitem"; }
                                }
                                foreach (JSONNode item in evolved["need_item"].Childs)
                                {
                                    mEvoItems[me + " " + item["evoitem_id"].Value] = EvoItems(me, item["evoitem_id"].Value) - item["need_count"].AsInt;
                                }
                            }
                            // It keeps the base card's kind and box fields; it evolves further only as the card data gives it; the materials are used.
                            JSONNode card = BoxCard(request["base_card_uqid"].Value, me) ?? new JSONClass();
                            JSONNode master = CardMaster(data["card_id"].Value);
                            foreach (var key in ((JSONClass)data).Keys) { if (key != "card_type") { card[key] = data[key]; } }
                            card["can_evolution_type"] = master["can_evolution_type"] != null ? master["can_evolution_type"] : new JSONArray();
                            card.Remove("evolution_card");
                            if (master["evolution_card"] != null) { card["evolution_card"] = master["evolution_card"]; }
                            foreach (var key in ((JSONClass)card).Keys) { data[key] = card[key]; }
                            mReceived[me + " " + request["base_card_uqid"].Value] = JSON.Parse(card.ToString());
                            foreach (JSONNode uqid in request["material_card_uqid"].Childs) { mGone.Add(me + " " + uqid.Value); }
                        }
                        break;
                    case "/evoitembox/list":
                        {
                            // The items the user has, as many as they have.
                            var items = new JSONArray();
                            foreach (JSONNode item in data["evoitem"].Childs)
                            {
                                item["count"].AsInt = EvoItems(me, item["evoitem_id"].Value);
                                if (item["count"].AsInt > 0) { items.Add(item); }
                            }
                            data["evoitem"] = items;
                        }
                        break;
                    case "/eventcoinshop/goodslist":
                        foreach (JSONNode goods in data["goods"].Childs)
                        {
                            int had;
                            if (goods["remain_count"].AsInt > 0 && mGoodsBought.TryGetValue(me + " " + goods["goods_id"].Value, out had)) { goods["remain_count"].AsInt -= had; }
                        }
                        break;
                    case "/othelloto/spin":
                        {
                            // One of the current grade's cards (the spin file's that no other grade lists, the grade's added and raised ones) for the grade's price in tickets, put in the box.
                            JSONNode list = DataFile("othelloto/list");
                            var cards = new List<JSONNode>();
                            var others = new HashSet<string>();
                            double price = 0;
                            foreach (JSONNode grade in list["grade_list"].Childs)
                            {
                                var graded = new List<JSONNode>(grade["add_card"].Childs);
                                graded.AddRange(grade["up_card"].Childs);
                                if (grade["grade"].Value != list["gacha"]["grade"].Value)
                                {
                                    foreach (JSONNode card in graded) { others.Add(card["card_id"].Value); }
                                    continue;
                                }
                                price = grade["price"].AsDouble;
                                cards.AddRange(graded);
                            }
                            foreach (JSONNode card in data["card"].Childs) { if (!others.Contains(card["card_id"].Value)) { cards.Add(card); } }
                            if (price > Has(me, "othelloto_ticket")) { return Short(path, "othelloto_ticket"); }
                            var drawn = new JSONArray();
                            drawn.Add(JSON.Parse(cards[mRandom.Next(cards.Count)].ToString()));
                            data["card"] = drawn;
                            data["othelloto_ticket_before"].AsDouble = Has(me, "othelloto_ticket");
                            data["othelloto_ticket_after"].AsDouble = Has(me, "othelloto_ticket") - price;
                            data["othelloto_ticket"].AsDouble = Has(me, "othelloto_ticket") - price;
                            Receive(me, drawn);
                        }
                        break;
                    case "/cardbox/detail":
                        {
                            // The card's skills as the box holds them.
                            JSONNode card = BoxCard(requestNode["data"]["card_uqid"].Value, me);
                            if (card != null)
                            {
                                if (card["skill1"] != null) { data["skill1"] = card["skill1"]; }
                                if (card["skill2"] != null) { data["skill2"] = card["skill2"]; }
                            }
                        }
                        break;
                    case "/cardbox/powerup":
                        {
                            // The base card of the box with the exp and plus values the materials give, at the level the exp
                            // table (powerupcheck's) gives that exp, with its HP and ATK (the card data's, from level 1 to the max's); the materials are used.
                            JSONNode request = requestNode["data"];
                            if (request["gold"].AsDouble > data["gold_before"].AsDouble) { return Short(path, "gold"); }
                            JSONNode card = BoxCard(request["base_card_uqid"].Value, me);
                            if (card != null)
                            {
                                data["exp_before"].AsInt = card["exp"].AsInt;
                                card["exp"].AsInt += request["exp"].AsInt;
                                data["exp_after"].AsInt = card["exp"].AsInt;
                                foreach (string step in new[] { "before", "after" })
                                {
                                    if (step == "after") { Level(card); }
                                    foreach (string key in new[] { "level", "hp", "attack", "exp_progress" }) { data[key + "_" + step] = JSON.Parse(card[key].ToString()); }
                                }
                                data["curr_level_exp"] = card["curr_level_exp"];
                                data["next_level_exp"] = card["next_level_exp"];
                                data["hp_plus_before"].AsInt = card["hp_plus"].AsInt;
                                card["hp_plus"].AsInt += request["add_hp_plus"].AsInt;
                                data["hp_plus_after"].AsInt = card["hp_plus"].AsInt;
                                data["attack_plus_before"].AsInt = card["attack_plus"].AsInt;
                                card["attack_plus"].AsInt += request["add_attack_plus"].AsInt;
                                data["attack_plus_after"].AsInt = card["attack_plus"].AsInt;
                                data["card_after"] = card;
                                data["base_card_uqid"] = request["base_card_uqid"].Value;
                                mReceived[me + " " + request["base_card_uqid"].Value] = JSON.Parse(card.ToString());
                            }
                            foreach (JSONNode uqid in request["material_card_uqid"].Childs) { mGone.Add(me + " " + uqid.Value); }
                            data["gold_after"].AsDouble = data["gold_before"].AsDouble - request["gold"].AsDouble;
                        }
                        break;
                    case "/cardbox/sale":
                        {
                            // The gold of the cards sold, at their sale prices in the box; a protected card is not sold.
                            JSONNode sold = requestNode["data"]["card_uqid"];
                            double gold = data["gold_before"].AsDouble;
                            foreach (JSONNode uqid in sold.Count > 0 ? sold.Childs : new[] { sold })
                            {
                                if (mProtected.Contains(me + " " + uqid.Value)) { return "errors.salecard.includeprotected"; }
                            }
                            foreach (JSONNode uqid in sold.Count > 0 ? sold.Childs : new[] { sold })
                            {
                                JSONNode card = BoxCard(uqid.Value, me);
                                if (card != null) { gold += card["sale_price"].AsDouble; }
                                mGone.Add(me + " " + uqid.Value);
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
                            if (price > data[coin + "_before"].AsDouble) { return Short(path, coin); }
                            data["card"] = bought;
                            Receive(me, bought);
                            data[coin + "_after"].AsDouble = data[coin + "_before"].AsDouble - price;
                        }
                        break;
                    case "/reversecoinshop/buyevoitem":
                        {
                            // The evolution items asked of the shop's list, each count raised by the number bought, for their price.
                            var bought = new JSONArray();
                            double price = 0;
                            foreach (JSONNode asked in requestNode["data"]["evoitem"].Childs)
                            {
                                foreach (JSONNode goods in DataFile("reversecoinshop/evoitemlist")["evoitem"].Childs)
                                {
                                    if (goods["goods_id"].Value != asked["goods_id"].Value) { continue; }
                                    JSONNode item = JSON.Parse(goods.ToString());
                                    item["count_before"].AsInt = EvoItems(me, goods["evoitem_id"].Value);
                                    item["count_after"].AsInt = EvoItems(me, goods["evoitem_id"].Value) + asked["buy_count"].AsInt;
                                    bought.Add(item);
                                    price += goods["price"].AsDouble * asked["buy_count"].AsInt;
                                }
                            }
                            if (price > data["reverse_coin_before"].AsDouble) { return Short(path, "reverse_coin"); }
                            foreach (JSONNode item in bought.Childs) { mEvoItems[me + " " + item["evoitem_id"].Value] = item["count_after"].AsInt; }
                            data["evoitem"] = bought;
                            data["reverse_coin_after"].AsDouble = data["reverse_coin_before"].AsDouble - price;
                        }
                        break;
                    case "/eventcoinshop/buygoods":
                        {
                            // The goods asked of the event's shop list (cards: a copy each), for their price; a good with a remain count no more than that.
                            var bought = new JSONArray();
                            double price = 0;
                            foreach (JSONNode asked in requestNode["data"]["goods"].Childs)
                            {
                                foreach (JSONNode goods in DataFile("eventcoinshop/goodslist")["goods"].Childs)
                                {
                                    if (goods["goods_id"].Value != asked["goods_id"].Value) { continue; }
                                    string key = me + " " + goods["goods_id"].Value;
                                    int had;
                                    mGoodsBought.TryGetValue(key, out had);
                                    if (goods["remain_count"].AsInt >= 0 && had + asked["buy_count"].AsInt > goods["remain_count"].AsInt) { return "errors.eventcoin.buygoods.reachlimitcount"; }
                                    for (int i = 0; goods["goods_type"].Value == "card" && i < asked["buy_count"].AsInt; i++)
                                    {
                                        JSONNode card = JSON.Parse(goods.ToString());
                                        card["card_uqid"] = "e" + goods["goods_id"].Value + "-" + i;
                                        bought.Add(card);
                                    }
                                    price += goods["price"].AsDouble * asked["buy_count"].AsInt;
                                }
                            }
                            if (price > data["event_coin_before"].AsDouble) { return Short(path, "event_coin"); }
                            foreach (JSONNode asked in requestNode["data"]["goods"].Childs)
                            {
                                int had;
                                mGoodsBought.TryGetValue(me + " " + asked["goods_id"].Value, out had);
                                mGoodsBought[me + " " + asked["goods_id"].Value] = had + asked["buy_count"].AsInt;
                            }
                            if (bought.Count > 0)
                            {
                                data["card"] = bought;
                                Receive(me, bought);
                            }
                            data["event_coin_after"].AsDouble = data["event_coin_before"].AsDouble - price;
                        }
                        break;
                    case "/evoitembox/sale":
                        {
                            // The evolution items sold, each count lowered by the number sold, for their sale prices.
                            var sold = new JSONArray();
                            double gold = data["gold_before"].AsDouble;
                            foreach (JSONNode asked in requestNode["data"]["evoitem"].Childs)
                            {
                                foreach (JSONNode item in DataFile("evoitembox/list")["evoitem"].Childs)
                                {
                                    if (item["evoitem_id"].Value != asked["evoitem_id"].Value) { continue; }
                                    int count = asked["sale_count"].AsInt;
                                    if (count > EvoItems(me, item["evoitem_id"].Value)) { return "errors.saleevoitem.shortcount"; }
                                    JSONNode after = JSON.Parse(item.ToString());
                                    after["count_before"].AsInt = EvoItems(me, item["evoitem_id"].Value);
                                    after["count_after"].AsInt = EvoItems(me, item["evoitem_id"].Value) - count;
                                    sold.Add(after);
                                    gold += item["sale_price"].AsDouble * count;
                                }
                            }
                            foreach (JSONNode item in sold.Childs) { mEvoItems[me + " " + item["evoitem_id"].Value] = item["count_after"].AsInt; }
                            data["evoitem"] = sold;
                            data["gold_after"].AsDouble = gold;
                        }
                        break;
                    case "/reversecoinshop/buyevent":
                        {
                            // The event asked of the shop's list, for its price.
                            foreach (JSONNode goods in DataFile("reversecoinshop/eventlist")["event"].Childs)
                            {
                                if (goods["goods_id"].Value == requestNode["data"]["event_goods_id"].Value)
                                {
                                    data["reverse_coin_after"].AsDouble = data["reverse_coin_before"].AsDouble - goods["price"].AsDouble;
                                }
                            }
                        }
                        break;
                    case "/pvpbattle/start":
                        // Each battle its own number (the host starts it; the guest learns it over the socket).
                        data["pvp_battle_no"] = BATTLE_NO_PREFIX + (++mPvPBattles);
                        if (requestNode["data"]["bwmatch_id"] != null)
                        {
                            // A BW match's teams: each side's joined team and the match's team names.
                            string bw = requestNode["data"]["bwmatch_id"].Value, team;
                            if (mBWTeams.TryGetValue(me + " " + bw, out team)) { data["owner_team"] = team; }
                            if (mBWTeams.TryGetValue(requestNode["data"]["opponent_user_id"].Value + " " + bw, out team)) { data["opponent_team"] = team; }
                            data["b_team_name"] = DataFile("bwmatch/info")["b_team_name"].Value;
                            data["w_team_name"] = DataFile("bwmatch/info")["w_team_name"].Value;
                        }
                        break;
                    case "/bwmatch/join":
                        // The team the user joins, for the rest of the match.
                        mBWTeams[me + " " + requestNode["data"]["bwmatch_id"].Value] = requestNode["data"]["team"].Value;
                        break;
                    case "/bwmatch/info":
                    case "/battle/vsplayer":
                        // A BW match the user has joined tells its team.
                        foreach (JSONNode area in path == "/bwmatch/info" ? new[] { data } : data["event"].Childs)
                        {
                            string team;
                            if (area["bwmatch_id"] != null && mBWTeams.TryGetValue(me + " " + area["bwmatch_id"].Value, out team)) { area["team"] = team; }
                        }
                        break;
                    case "/pvpbattle/regist":
                        {
                            // The result the player sends, once a side: the second side must send the other result.
                            string battle = requestNode["data"]["pvp_battle_no"].Value;
                            string result = requestNode["data"]["result"].Value;
                            string first;
                            if (mPvPResults.TryGetValue(battle, out first) && first != me + " " + result && first.EndsWith(" " + result, StringComparison.Ordinal))
                            {
                                return "errors.regist.conflictresult";
                            }
                            mPvPResults[battle] = me + " " + result;
                            data["pvp_battle_no"] = battle;
                        }
                        break;
                    case "/pvpbattle/gamerecord":
                        // A side's record of the battle, kept; the answer names the battle.
                        mPvPRecords[requestNode["data"]["pvp_battle_no"].Value + " " + me] = requestNode["data"]["record"].Value;
                        data["pvp_battle_no"] = requestNode["data"]["pvp_battle_no"].Value;
                        break;
                    case "/pvpbattle/nearsearchleave":
                        mNear.Remove(me ?? string.Empty);
                        break;
                    case "/pvpbattle/nearsearch":
                        {
                            // The asker searches at its place until it leaves (or polls no more for a minute); it
                            // finds the others searching within a kilometre in its group, each as the file's opponent.
                            JSONNode asked = JSON.Parse(requestNode["data"].ToString());
                            asked["time"] = new JSONData(Now());
                            mNear[me ?? string.Empty] = asked;
                            var found = new JSONArray();
                            foreach (var entry in mNear)
                            {
                                double metres = Metres(asked, entry.Value);
                                if (entry.Key == (me ?? string.Empty) || Now() - entry.Value["time"].AsDouble > NEAR_KEEP_MS || metres > NEAR_METRES || entry.Value["pvp_group"].Value != asked["pvp_group"].Value) { continue; }
                                JSONNode opponent = JSON.Parse(data["opponent"][0].ToString());
                                opponent["user_id"] = entry.Key;
                                opponent["user_name"] = DataFile("member/getuserdata")["user_name"].Value;
                                opponent["distance"] = new JSONData((int)Math.Round(metres));
                                double login;
                                if (mLastLogins.TryGetValue(entry.Key, out login)) { opponent["last_play_time"] = new JSONData(login); }
                                Profile(entry.Key, opponent);
                                BattlesWon(entry.Key, opponent);
                                found.Add(opponent);
                            }
                            data["opponent"] = found;
                        }
                        break;
                    case "/pvpbattle/quicksearchleave":
                    case "/pvpbattle/custombattleleave":
                    case "/pvpbattle/classmatchleave":
                    case "/pvpbattle/colosseumleave":
                    case "/pvpbattle/cupleave":
                    case "/pvpbattle/bwmatchleave":
                        {
                            // The asker stops searching (or was matched and has left the search): no longer waiting nor matched there.
                            string kind = path.Substring(0, path.Length - "leave".Length) + " ";
                            mMatched.RemoveWhere(mark => mark.StartsWith(kind, StringComparison.Ordinal) && mark.EndsWith(" " + me, StringComparison.Ordinal));
                            foreach (var entry in new List<KeyValuePair<string, string>>(mWaiting))
                            {
                                if (entry.Key.StartsWith(kind, StringComparison.Ordinal) && entry.Value == me) { mWaiting.Remove(entry.Key); }
                            }
                        }
                        break;
                    case "/pvpbattle/quicksearch":
                    case "/pvpbattle/custombattle":
                    case "/pvpbattle/classmatch":
                    case "/pvpbattle/colosseum":
                    case "/pvpbattle/cup":
                    case "/pvpbattle/bwmatch":
                        {
                            // Each matching pairs its own searchers (a custom battle's, those of its room). A search
                            // without a ticket is a new one: the asker's earlier match of that kind is over.
                            string match = path + " " + (requestNode != null ? requestNode["data"]["custom_battle_id"].Value : string.Empty);
                            string opponent;
                            string waiting;
                            mWaiting.TryGetValue(match, out waiting);
                            if (requestNode == null || requestNode["data"]["ticket"] == null)
                            {
                                mMatched.Remove(match + " " + me);
                            }
                            if (me != null && mMatched.Contains(match + " " + me))
                            {
                                // The waiting one is reached by the other's invitation, not by its poll.
                                opponent = null;
                            }
                            else if (waiting != null && waiting != me)
                            {
                                opponent = waiting;
                                mMatched.Add(match + " " + waiting);
                                mWaiting.Remove(match);
                            }
                            else
                            {
                                mWaiting[match] = me;
                                opponent = null;
                            }
                            if (opponent == null)
                            {
                                data.Remove("user_id");
                            }
                            else
                            {
                                AsUser(data, opponent, me);
                            }
                        }
                        break;
                }
                CardBox(path, me, data);
                string staminaError = Stamina(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                if (staminaError != null) { return staminaError; }
                Gacha(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                string pvpError = PvPBattles(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                if (pvpError != null) { return pvpError; }
                Rankings(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                Quests(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                if (path == "/member/firstplaylog" && requestNode != null && requestNode["data"]["log_id"].AsInt == (int)FirstPlayLogId.TRIBE_TEST_END)
                {
                    if (data["card"].Count == 0)
                    {
                        // The first deck, made for the tribe chosen (the data file's, else the player's deck 1 as deck/list holds it).
                        var deck = new JSONArray();
                        foreach (JSONNode uqid in DataFile("deck/list")["deck"]["list"][0]["card_uqid"].Childs)
                        {
                            JSONNode card = BoxCard(uqid.Value, me);
                            if (card != null) { deck.Add(card); }
                        }
                        data["card"] = deck;
                    }
                    // A new player keeps it as deck 1, its cards in the box: the home asks for it again (how-to battle after a restart).
                    if (me != null && mFirstPlay.ContainsKey(me))
                    {
                        mFirstDecks[me] = JSON.Parse(data["card"].ToString());
                        Receive(me, data["card"]);
                    }
                }
                JSONNode firstDeck;
                if (me != null && mFirstDecks.TryGetValue(me, out firstDeck) && !mDecks.ContainsKey(me + " " + NORMAL_DECK + " 1"))
                {
                    FirstDeck(path, requestNode["data"], data, firstDeck);
                }
                Lilia(path, me, requestNode != null ? requestNode["data"] : new JSONClass(), data);
                // Each reply that tells the user's tutorial flags tells the ones kept for the user.
                if (data["tutorial_status"] != null || data["user"]["tutorial_status"] != null)
                {
                    string tutorials;
                    if (!mTutorials.TryGetValue(me ?? string.Empty, out tutorials)) { tutorials = DataFile("member/getuserdata")["tutorial_status"].Value; }
                    if (data["tutorial_status"] != null) { data["tutorial_status"] = tutorials; }
                    if (data["user"]["tutorial_status"] != null) { data["user"]["tutorial_status"] = tutorials; }
                }
                FirstPlayStatus status;
                if (me != null && mFirstPlay.TryGetValue(me, out status))
                {
                    FirstPlayStatus next = FirstPlayStep(path, requestNode != null ? requestNode["data"] : null, status);
                    if (next > status) { mFirstPlay[me] = status = next; }
                    data[FIRST_PLAY_KEY] = new JSONData((int)status);
                }
                return CurrenciesAfter(path, me, data, counts);
            }
        }

        /// <summary>
        /// The status a first-play step leads to: each FirstPlayLogId that ends a step moves to the
        /// next FirstPlayStatus (the intro, its battle, the tribe test, the first battles one by
        /// one, the whole first play); the how-to battle's clear (/battle/regist) leads to the first
        /// gacha, its draw to the name, the name to the end.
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
                case "/battle/regist":
                    // The how-to battle (the first battles) ends with its clear; a loss leaves it to be played again.
                    if (status >= FirstPlayStatus.FIRST_BATTLE_START && status < FirstPlayStatus.GACHA && requestData["result"].Value == "clear") { return FirstPlayStatus.GACHA; }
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
        /// A user's first deck as its deck 1: /battle/deck of deck 1 (a normal deck) gives it, /deck/list lists it
        /// as deck 1 (its cards are in the box as received). Its last card leads, as the client made it (CardDeckModel.CreateFirstPlay).
        /// </summary>
        private static void FirstDeck(string path, JSONNode request, JSONNode data, JSONNode cards)
        {
            var uqids = new JSONArray();
            foreach (JSONNode card in cards.Childs) { uqids.Add(card["card_uqid"].Value); }
            string leader = cards[cards.Count - 1]["card_uqid"].Value;
            if (path == "/battle/deck" && request["deck_no"].Value == "1" && request["deck_type"] == null)
            {
                data["leader_card_uqid"] = leader;
                data["card_uqid"] = uqids;
                data["card"] = JSON.Parse(cards.ToString());
            }
            else if (path == "/deck/list")
            {
                foreach (JSONNode deck in data["deck"]["list"].Childs)
                {
                    if (deck["deck_no"].Value != "1") { continue; }
                    deck["leader_card_uqid"] = leader;
                    deck["card_uqid"] = JSON.Parse(uqids.ToString());
                }
            }
        }

        /// <summary>
        /// A copy of the card of the player's card box (the cards the user has drawn, bought or evolved,
        /// then the box of deck/list's data file, the one the client shows) with that card_uqid, or null.
        /// </summary>
        private JSONNode BoxCard(string uqid, string user)
        {
            if (string.IsNullOrEmpty(uqid)) { return null; }
            JSONNode received;
            if (mReceived.TryGetValue(user + " " + uqid, out received)) { return JSON.Parse(received.ToString()); }
            foreach (JSONNode card in DataFile("deck/list")["card_box"]["card"].Childs)
            {
                if (card["card_uqid"].Value == uqid) { return JSON.Parse(card.ToString()); }
            }
            return null;
        }

        /// <summary>
        /// Sets a card's level by its exp (the levels of powerupcheck's exp table that it has reached, to its max
        /// level), the exp of that level and the next, its progress, and its HP and ATK: the card data's at level 1
        /// (else the card's own) raised evenly to its max_hp and max_attack at the max level.
        /// </summary>
        private void Level(JSONNode card)
        {
            JSONNode table = DataFile("cardbox/powerupcheck")["exp_table"];
            JSONNode master = CardMaster(card["card_id"].Value);
            int max = Math.Max(1, card["max_level"].AsInt), level = 0;
            while (level < Math.Min(max, table.Count) && table[level].AsInt <= card["exp"].AsInt) { level++; }
            level = Math.Max(1, level);
            double current = table[level - 1].AsDouble, next = level < Math.Min(max, table.Count) ? table[level].AsDouble : 0;
            card["level"].AsInt = level;
            card["curr_level_exp"] = current.ToString();
            card["next_level_exp"] = next.ToString();
            card["exp_progress"] = (next > current ? Math.Round((card["exp"].AsDouble - current) / (next - current), 3) : 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            foreach (string stat in new[] { "hp", "attack" })
            {
                double first = (master[stat] != null ? master[stat] : card[stat]).AsDouble;
                card[stat].AsInt = (int)Math.Round(first + (card["max_" + stat].AsDouble - first) * (level - 1) / Math.Max(1, max - 1));
            }
        }

        /// <summary>The card of the card data (common/getcarddata) with that card_id, or an empty object.</summary>
        private JSONNode CardMaster(string cardId)
        {
            foreach (JSONNode card in DataFile("common/getcarddata")["card_master"].Childs)
            {
                if (card["card_id"].Value == cardId) { return card; }
            }
            return new JSONClass();
        }

        /// <summary>Puts the name and comment the user has given over a user node.</summary>
        private void Profile(string user, JSONNode node)
        {
            JSONClass profile;
            if (!mProfiles.TryGetValue(user ?? string.Empty, out profile)) { return; }
            foreach (var key in profile.Keys) { node[key] = profile[key].Value; }
        }

        /// <summary>The mission of mission/list with the request's type and id (a copy), or null.</summary>
        private JSONNode Mission(JSONNode request)
        {
            foreach (JSONNode listed in DataFile("mission/list")[request["type"].Value]["mission"].Childs)
            {
                if (listed["id"].Value == request["id"].Value) { return listed; }
            }
            return null;
        }

        /// <summary>Puts the user's progress of a mission over it: achieved (count reached) or its reward received.</summary>
        private void MissionState(string user, string type, JSONNode mission)
        {
            int state;
            if (mMissions.TryGetValue(user + " " + type + " " + mission["id"].Value, out state))
            {
                mission["status"].AsInt = state;
                mission["cnt"].AsInt = mission["clear_cnt"].AsInt;
            }
        }

        /// <summary>The missions of mission/list's type whose reward the user has still to receive (achieved).</summary>
        private int Rewards(string user, string type)
        {
            int rewards = 0;
            foreach (JSONNode mission in DataFile("mission/list")[type]["mission"].Childs)
            {
                MissionState(user, type, mission);
                if (mission["status"].AsInt == MISSION_ACHIEVED) { rewards++; }
            }
            return rewards;
        }

        /// <summary>Keeps the cards a user has drawn or bought, as their box now holds them (a card_uqid the user has already: one of its own).</summary>
        private void Receive(string user, JSONNode cards)
        {
            foreach (JSONNode card in cards.Childs)
            {
                string uqid = card["card_uqid"].Value;
                for (int n = 2; mReceived.ContainsKey(user + " " + uqid); n++) { uqid = card["card_uqid"].Value + "-" + n; }
                card["card_uqid"] = uqid;
                mReceived[user + " " + uqid] = JSON.Parse(card.ToString());
            }
        }

        /// <summary>How many of an evolution item the user has (first: evoitembox/list's count).</summary>
        private int EvoItems(string user, string id)
        {
            int count;
            if (mEvoItems.TryGetValue(user + " " + id, out count)) { return count; }
            foreach (JSONNode item in DataFile("evoitembox/list")["evoitem"].Childs)
            {
                if (item["evoitem_id"].Value == id) { return item["count"].AsInt; }
            }
            return 0;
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

        /// <summary>Replaces the "@request.", "@now", "@today", "@ws" and "@server" strings of the data file.</summary>
        private JSONNode Fill(JSONNode node, JSONNode requestData, string socketUrl)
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
            if (text == TODAY_MARK) { return new JSONData(Today()); }
            if (text != null && text.StartsWith(SERVER_MARK, StringComparison.Ordinal))
            {
                return new JSONData(Url + text.Substring(SERVER_MARK.Length));
            }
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

        /// <summary>The distance in metres between two requests' places (lat, lon in degrees), over the earth's surface.</summary>
        private static double Metres(JSONNode a, JSONNode b)
        {
            double rad = Math.PI / 180;
            double dLat = (b["lat"].AsDouble - a["lat"].AsDouble) * rad;
            double dLon = (b["lon"].AsDouble - a["lon"].AsDouble) * rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a["lat"].AsDouble * rad) * Math.Cos(b["lat"].AsDouble * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * 6371000 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        /// <summary>The game's day ("yyyyMMdd"), as the client's own clock reckons it.</summary>
        private static string Today()
        {
            return DateTimeUtils.ToJapaneaseDateTime(Now()).ToString("yyyyMMdd");
        }

        private static double Now()
        {
            return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }
    }
}
