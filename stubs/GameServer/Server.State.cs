// Stand-in for the game's server (not the real server's code), what it keeps across restarts: each
// user's state (the collections that Kept() names) is written to <state folder>/state.json after each
// request and read back when a server starts on the same folder (Server.Start's stateDir; none: kept in
// memory only). And each user's currencies (gold, VC, event, battle and reverse coins, Othelloto
// tickets), card box limit (max_box_slot) and stamina (Server.Stamina.cs), first as the data files give them; the box's card counts
// (curr_normal_card, curr_reinforce_card) are those of the cards the user keeps (the box less the cards
// used or sold).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string STATE_FILE = "state.json";
        // The user's currencies, and its card box's limit, as the replies name them (X, X_before, X_after).
        private static readonly string[] CURRENCIES = { "gold", "vc", "event_coin", "battle_coin", "reverse_coin", "othelloto_ticket", "max_box_slot" };
        private const int REINFORCE_CARD_TYPE = 1;

        private string mStateFile;
        // Each user's currencies, box limit and stamina ("user currency"; "user first_recovery_time": the stamina's next point), evolution items ("user evoitem_id") and event-shop goods bought ("user goods_id").
        private readonly Dictionary<string, double> mWallets = new Dictionary<string, double>();
        private readonly Dictionary<string, int> mEvoItems = new Dictionary<string, int>();
        private readonly Dictionary<string, int> mGoodsBought = new Dictionary<string, int>();
        // Cards used (power-up, evolution materials) or sold ("user card_uqid"), each user's favourites (card_uqids),
        // helpers ("user element": card_uqid) and gacha draws of a day ("user gacha_id yyyyMMdd").
        private readonly HashSet<string> mGone = new HashSet<string>();
        private readonly Dictionary<string, JSONNode> mFavorites = new Dictionary<string, JSONNode>();
        private readonly Dictionary<string, string> mHelpers = new Dictionary<string, string>();
        private readonly Dictionary<string, int> mDraws = new Dictionary<string, int>();
        // Each user's board of a gacha's bingo ("user bingo_id": its sheet_no and got_layout; Server.Gacha.cs).
        private readonly Dictionary<string, JSONNode> mBingos = new Dictionary<string, JSONNode>();
        // Each user's quest stage played (its last /battle/start's stage_id) and stages cleared ("user stage_id"), Server.Quest.cs.
        private readonly Dictionary<string, string> mStagePlayed = new Dictionary<string, string>();
        private readonly HashSet<string> mStagesCleared = new HashSet<string>();

        /// <summary>
        /// The per-user state kept across restarts, each collection under its name: a further one
        /// joins with one line here (a dictionary, set or list of strings, numbers, JSON nodes or
        /// classes of public fields).
        /// </summary>
        private Dictionary<string, object> Kept()
        {
            return new Dictionary<string, object>
            {
                { "users", mUsers },
                { "firstPlay", mFirstPlay },
                { "firstDecks", mFirstDecks },
                { "received", mReceived },
                { "passcodes", mPasscodes },
                { "profiles", mProfiles },
                { "tutorials", mTutorials },
                { "missions", mMissions },
                { "giftsReceived", mGiftsReceived },
                { "protected", mProtected },
                { "unprotected", mUnprotected },
                { "stock", mStock },
                { "decks", mDecks },
                { "wallets", mWallets },
                { "evoItems", mEvoItems },
                { "goodsBought", mGoodsBought },
                { "gone", mGone },
                { "favorites", mFavorites },
                { "helpers", mHelpers },
                { "draws", mDraws },
                { "bingos", mBingos },
                { "friends", mFriends },
                { "friendRequests", mFriendRequests },
                { "ownFriends", mOwnFriends },
                { "lastLogins", mLastLogins },
                { "newsRead", mNewsRead },
                { "messagesGiven", mMessagesGiven },
                { "messageHistory", mMessageHistory },
                { "loginDays", mLoginDays },
                { "loginGifts", mLoginGifts },
                { "notices", mNotices },
                { "stampSets", mStampSets },
                { "freeDrawsUsed", mFreeDrawsUsed },
                { "pvpResults", mPvPResults },
                { "pvpRecords", mPvPRecords },
                { "pvpBattlesPaired", mBattles },
                { "lastBattle", mLastBattle },
                { "penalties", mPenalties },
                { "bwTeams", mBWTeams },
                { "cupResultsTold", mCupResultsTold },
                { "lilia", mLilia },
                { "classMatch", mClassMatch },
                { "stagePlayed", mStagePlayed },
                { "stagesCleared", mStagesCleared },
            };
        }

        /// <summary>Reads the state kept in the folder (none yet: nothing), and keeps it there from now on.</summary>
        private void LoadState(string stateDir)
        {
            if (stateDir == null) { return; }
            Directory.CreateDirectory(stateDir);
            mStateFile = Path.Combine(stateDir, STATE_FILE);
            if (!File.Exists(mStateFile)) { return; }
            JSONNode state = JSON.Parse(File.ReadAllText(mStateFile, Encoding.UTF8));
            foreach (var kept in Kept())
            {
                if (state[kept.Key] != null) { Fill(kept.Value, state[kept.Key]); }
            }
            mPvPBattles = state["pvpBattles"].AsInt;
            mFriendRequestsMade = state["friendRequestsMade"].AsInt;
        }

        /// <summary>Writes the state to the folder's file (called under the users' lock).</summary>
        private void SaveState()
        {
            if (mStateFile == null) { return; }
            var state = new JSONClass();
            foreach (var kept in Kept()) { state[kept.Key] = ToNode(kept.Value); }
            state["pvpBattles"].AsInt = mPvPBattles;
            state["friendRequestsMade"].AsInt = mFriendRequestsMade;
            File.WriteAllText(mStateFile + ".new", state.ToString());
            File.Move(mStateFile + ".new", mStateFile, true);
        }

        private static JSONNode ToNode(object value)
        {
            if (value is JSONNode) { return JSON.Parse(value.ToString()); }
            if (value is string) { return new JSONData((string)value); }
            if (value is Enum) { return new JSONData(Convert.ToInt32(value)); }
            if (value is IDictionary)
            {
                var node = new JSONClass();
                foreach (DictionaryEntry entry in (IDictionary)value) { node[(string)entry.Key] = ToNode(entry.Value); }
                return node;
            }
            if (value is IEnumerable)
            {
                var node = new JSONArray();
                foreach (object item in (IEnumerable)value) { node.Add(ToNode(item)); }
                return node;
            }
            if (value is IConvertible) { return new JSONData(Convert.ToDouble(value)); }
            var fields = new JSONClass();
            foreach (FieldInfo field in value.GetType().GetFields()) { fields[field.Name] = ToNode(field.GetValue(value)); }
            return fields;
        }

        /// <summary>Fills a kept collection (emptied first) from its node.</summary>
        private static void Fill(object collection, JSONNode node)
        {
            Type[] types = collection.GetType().GetGenericArguments();
            collection.GetType().GetMethod("Clear").Invoke(collection, null);
            MethodInfo add = collection.GetType().GetMethod("Add", types);
            if (collection is IDictionary)
            {
                foreach (string key in node.Keys) { ((IDictionary)collection)[key] = FromNode(node[key], types[1]); }
                return;
            }
            foreach (JSONNode item in node.Childs) { add.Invoke(collection, new[] { FromNode(item, types[0]) }); }
        }

        private static object FromNode(JSONNode node, Type type)
        {
            if (typeof(JSONNode).IsAssignableFrom(type)) { return JSON.Parse(node.ToString()); }
            if (type == typeof(string)) { return node.Value; }
            if (type.IsEnum) { return Enum.ToObject(type, node.AsInt); }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), node.Count);
                for (int i = 0; i < node.Count; i++) { array.SetValue(FromNode(node[i], type.GetElementType()), i); }
                return array;
            }
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                object collection = Activator.CreateInstance(type);
                Fill(collection, node);
                return collection;
            }
            if (typeof(IConvertible).IsAssignableFrom(type)) { return Convert.ChangeType(node.AsDouble, type); }
            object value = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in type.GetFields()) { field.SetValue(value, FromNode(node[field.Name], field.FieldType)); }
            return value;
        }

        /// <summary>What the user has of a currency (first: the user data's, the event shop's coins, the Othelloto list's tickets).</summary>
        private double Has(string user, string currency)
        {
            double has;
            if (mWallets.TryGetValue(user + " " + currency, out has)) { return has; }
            if (currency == "event_coin") { return DataFile("eventcoinshop/goodslist")["event_coin"].AsDouble; }
            if (currency == "othelloto_ticket") { return DataFile("othelloto/list")["othelloto_ticket"].AsDouble; }
            return DataFile("member/getuserdata")[currency].AsDouble;
        }

        /// <summary>The status answered for a spend the user can't pay in that currency.</summary>
        private static string Short(string path, string currency)
        {
            switch (currency)
            {
                case "gold": return path == "/cardbox/powerup" ? "errors.powerupcard.shortgold" : "errors.gacha.shortgold";
                case "vc": return path.StartsWith("/gacha/", StringComparison.Ordinal) ? "errors.gacha.shortagevc" : "errors.consumevc.shortagevc";
                case "event_coin": return "errors.gacha.shorteventcoin";
                case "battle_coin": return "errors.consumebattlecoin.shortagebattlecoin";
                case "reverse_coin": return "errors.consumereversecoin.shortagereversecoin";
                case "othelloto_ticket": return "errors.gacha.shortothellototicket";
            }
            return "errors.useitem.shortcount";
        }

        /// <summary>
        /// Before a reply is made: each X_before of a currency is what the user has, its X_after that
        /// plus the data file's change (a path that reckons its own change sets X_after again).
        /// Gives the box's card counts before the request (see CardCounts).
        /// </summary>
        private int[] CurrenciesBefore(string me, JSONNode data)
        {
            foreach (string currency in CURRENCIES)
            {
                if (data[currency + "_before"] == null) { continue; }
                double change = data[currency + "_after"].AsDouble - data[currency + "_before"].AsDouble;
                data[currency + "_before"].AsDouble = Has(me, currency);
                data[currency + "_after"].AsDouble = Has(me, currency) + change;
            }
            return CardCounts(me);
        }

        /// <summary>
        /// The user's card box: deck/list's (the box given), a card received (evolved, powered up) instead of the given one, then the others
        /// received (drawn, bought, given, evolved, powered up); the cards used or sold are gone.
        /// </summary>
        private List<JSONNode> Box(string user, JSONNode given)
        {
            var box = new List<JSONNode>();
            var listed = new HashSet<string>();
            foreach (JSONNode card in given.Childs)
            {
                JSONNode received;
                listed.Add(card["card_uqid"].Value);
                if (mGone.Contains(user + " " + card["card_uqid"].Value)) { continue; }
                box.Add(mReceived.TryGetValue(user + " " + card["card_uqid"].Value, out received) ? JSON.Parse(received.ToString()) : card);
            }
            foreach (var received in mReceived)
            {
                if (received.Key.StartsWith(user + " ", StringComparison.Ordinal) && !listed.Contains(received.Value["card_uqid"].Value) && !mGone.Contains(received.Key)) { box.Add(JSON.Parse(received.Value.ToString())); }
            }
            return box;
        }

        /// <summary>The user's normal and reinforce cards, as many as the box holds.</summary>
        private int[] CardCounts(string user)
        {
            var counts = new int[2];
            foreach (JSONNode card in Box(user, DataFile("deck/list")["card_box"]["card"])) { counts[card["card_type"].AsInt == REINFORCE_CARD_TYPE ? 1 : 0]++; }
            return counts;
        }

        /// <summary>
        /// After: the user has each X_after from now on; one below nothing is a spend the user can't
        /// pay (its status, nothing kept). The replies that tell what the user has tell it; a reply that
        /// tells the box's card counts, or changes them, tells them before (cards) and after.
        /// </summary>
        private string CurrenciesAfter(string path, string me, JSONNode data, int[] cards)
        {
            foreach (string currency in CURRENCIES)
            {
                if (data[currency + "_before"] != null && data[currency + "_after"].AsDouble < 0) { return Short(path, currency); }
            }
            foreach (string currency in CURRENCIES)
            {
                if (data[currency + "_before"] != null) { mWallets[me + " " + currency] = data[currency + "_after"].AsDouble; }
            }
            int[] now = CardCounts(me);
            string[] kinds = { "curr_normal_card", "curr_reinforce_card" };
            for (int i = 0; i < kinds.Length; i++)
            {
                if (data[kinds[i] + "_before"] != null || now[0] != cards[0] || now[1] != cards[1])
                {
                    data[kinds[i] + "_before"].AsInt = cards[i];
                    data[kinds[i] + "_after"].AsInt = now[i];
                }
                if (path == "/member/getuserdata") { data[kinds[i]].AsInt = now[i]; }
            }
            switch (path)
            {
                case "/member/getuserdata":
                    foreach (string currency in CURRENCIES)
                    {
                        if (data[currency] != null) { data[currency].AsDouble = Has(me, currency); }
                    }
                    break;
                case "/eventcoinshop/goodslist":
                case "/othelloto/list":
                    string kind = path == "/othelloto/list" ? "othelloto_ticket" : "event_coin";
                    data[kind].AsDouble = Has(me, kind);
                    break;
                case "/shop/status":
                case "/gacha/list":
                    foreach (JSONNode coin in data["event_coin"].Childs) { coin["event_coin"].AsDouble = Has(me, "event_coin"); }
                    break;
            }
            return null;
        }
    }
}
