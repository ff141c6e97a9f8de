// Stand-in for the game's server (not the real server's code), each user's decks and deck storage: the
// decks set and renamed (/deck/setdeck, /deck/changename; /deck/list and /battle/deck give them), the
// decks a user saves (/stockdeck/save: the user's deck of that number as /deck/list gives it), listed,
// renamed, commented, marked favourite, removed, shown and loaded back into a deck (/stockdeck/*), and the storage's status (oldest non-favourite deck, count) in each reply that
// carries one. A user's storage starts as stockdeck/list holds it (each stored deck's cards as
// stockdeck/load's case of its deck_id gives them, its totals from them).
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string STOCK_DECK_ROOT = "/stockdeck/";
        private const int STOCK_DECK_LIMIT = 100;
        private const string NORMAL_DECK = "normal";

        /// <summary>A stored deck: its entry as the list shows it, and its cards.</summary>
        private class StockDeck
        {
            public JSONClass Entry;
            public string Leader;
            public JSONArray Cards;
        }

        private readonly Dictionary<string, List<StockDeck>> mStock = new Dictionary<string, List<StockDeck>>();
        // Each user's decks set or renamed, by "user deck_type deck_no": {deck_no, name, leader_card_uqid, card_uqid}.
        private readonly Dictionary<string, JSONNode> mDecks = new Dictionary<string, JSONNode>();

        /// <summary>
        /// The deck and deck storage paths (called under the users' lock); gives an error status,
        /// or null when the data is answered.
        /// </summary>
        private string Decks(string path, string me, JSONNode request, JSONNode data)
        {
            me = me ?? string.Empty;
            List<StockDeck> stock = Stock(me);
            StockDeck asked = null;
            foreach (StockDeck deck in stock)
            {
                if (deck.Entry["deck_id"].Value == request["deck_id"].Value) { asked = deck; }
            }
            string deckType = request["deck_type"] != null ? request["deck_type"].Value : NORMAL_DECK;
            if (path.StartsWith(STOCK_DECK_ROOT, StringComparison.Ordinal) && path != "/stockdeck/list" && path != "/stockdeck/save" && asked == null)
            {
                return "errors.stockdeck.nosuchdeckid";
            }
            string deckKey = me + " " + deckType + " " + request["deck_no"].Value;
            switch (path)
            {
                case "/deck/list":
                    data["stock_deck"] = StockStatus(stock);
                    foreach (var kept in mDecks)
                    {
                        // The user's decks over the file's (a kept deck of a number not listed: added).
                        string[] parts = kept.Key.Split(' ');
                        if (parts[0] != me) { continue; }
                        JSONNode decks = data[parts[1] == NORMAL_DECK ? "deck" : parts[1] + "_deck"]["list"];
                        JSONNode listed = null;
                        foreach (JSONNode deck in decks.Childs) { if (deck["deck_no"].Value == parts[2]) { listed = deck; } }
                        if (listed == null) { decks.Add(listed = new JSONClass()); }
                        foreach (var key in ((JSONClass)kept.Value).Keys) { listed[key] = JSON.Parse(kept.Value[key].ToString()); }
                    }
                    break;
                case "/deck/setdeck":
                case "/deck/changename":
                    {
                        JSONNode deck = Deck(me, deckType, request["deck_no"].Value);
                        if (path == "/deck/setdeck")
                        {
                            deck["leader_card_uqid"] = request["leader_card_uqid"].Value;
                            deck["card_uqid"] = JSON.Parse(request["card_uqid"].ToString());
                        }
                        if (request["name"] != null) { deck["name"] = request["name"].Value; }
                        mDecks[deckKey] = deck;
                    }
                    break;
                case "/battle/deck":
                    if (mDecks.ContainsKey(deckKey))
                    {
                        JSONNode deck = mDecks[deckKey];
                        var cards = new JSONArray();
                        foreach (JSONNode uqid in deck["card_uqid"].Childs)
                        {
                            JSONNode card = BoxCard(uqid.Value, me);
                            if (card != null) { cards.Add(card); }
                        }
                        foreach (var key in ((JSONClass)deck).Keys) { data[key] = JSON.Parse(deck[key].ToString()); }
                        data["card"] = cards;
                    }
                    break;
                case "/stockdeck/list":
                    {
                        var list = new JSONArray();
                        foreach (StockDeck deck in stock) { list.Add(JSON.Parse(deck.Entry.ToString())); }
                        data["stock_deck_list"] = list;
                    }
                    break;
                case "/stockdeck/save":
                    {
                        // The user's deck of that number, stored under a new id; a full storage gives up its oldest non-favourite.
                        JSONNode deck = Deck(me, deckType, request["deck_no"].Value);
                        if (deck["card_uqid"].Count == 0) { return "errors.stockdeck.nosuchdeckno"; }
                        if (stock.Count >= STOCK_DECK_LIMIT)
                        {
                            StockDeck oldest = Oldest(stock);
                            if (oldest == null) { return "errors.stockdeck.reachlimitstockcnt"; }
                            stock.Remove(oldest);
                        }
                        int id = 0;
                        foreach (StockDeck kept in stock) { id = Math.Max(id, kept.Entry["deck_id"].AsInt); }
                        var saved = new StockDeck { Entry = new JSONClass(), Leader = deck["leader_card_uqid"].Value, Cards = (JSONArray)JSON.Parse(deck["card_uqid"].ToString()) };
                        saved.Entry["deck_id"].AsInt = id + 1;
                        saved.Entry["save_time"] = new JSONData(Now());
                        saved.Entry["deck_type"] = deckType;
                        saved.Entry["name"] = request["name"].Value;
                        saved.Entry["comment"] = request["comment"].Value;
                        saved.Entry["favorite"].AsBool = request["favorite"].AsBool;
                        JSONNode leader = BoxCard(saved.Leader, me);
                        if (leader != null) { saved.Entry["leader_card"] = leader; }
                        saved.Entry["deck_master"] = "unknown";
                        Totals(saved, me);
                        stock.Add(saved);
                        data["deck_id"] = saved.Entry["deck_id"].Value;
                    }
                    break;
                case "/stockdeck/remove":
                    stock.Remove(asked);
                    break;
                case "/stockdeck/favorite":
                    asked.Entry["favorite"].AsBool = request["favorite"].AsBool;
                    break;
                case "/stockdeck/changename":
                    asked.Entry["name"] = request["name"].Value;
                    break;
                case "/stockdeck/changecomment":
                    asked.Entry["comment"] = request["comment"].Value;
                    break;
                case "/stockdeck/detail":
                    {
                        var cards = new JSONArray();
                        var uqids = new JSONArray();
                        foreach (JSONNode uqid in asked.Cards.Childs)
                        {
                            JSONNode card = BoxCard(uqid.Value, me);
                            if (card == null) { continue; }
                            cards.Add(card);
                            uqids.Add(uqid.Value);
                        }
                        data["leader_card_uqid"] = asked.Leader;
                        data["card"] = cards;
                        data["card_uqid"] = uqids;
                    }
                    break;
                case "/stockdeck/load":
                    {
                        // The stored deck becomes the user's deck of that number, under its name.
                        data["leader_card_uqid"] = asked.Leader;
                        data["card_uqid"] = JSON.Parse(asked.Cards.ToString());
                        data["name"] = asked.Entry["name"].Value;
                        JSONNode deck = Deck(me, deckType, request["deck_no"].Value);
                        deck["leader_card_uqid"] = asked.Leader;
                        deck["card_uqid"] = JSON.Parse(asked.Cards.ToString());
                        deck["name"] = asked.Entry["name"].Value;
                        mDecks[deckKey] = deck;
                    }
                    break;
            }
            if (data["stock_deck"] != null) { data["stock_deck"] = StockStatus(stock); }
            return null;
        }

        /// <summary>The user's deck storage, first as stockdeck/list holds it.</summary>
        private List<StockDeck> Stock(string user)
        {
            List<StockDeck> stock;
            if (mStock.TryGetValue(user, out stock)) { return stock; }
            stock = new List<StockDeck>();
            string loadFile = System.IO.Path.Combine(mDataDir, "stockdeck/load.txt");
            JSONNode cases = System.IO.File.Exists(loadFile) ? JSON.Parse(System.IO.File.ReadAllText(loadFile, System.Text.Encoding.UTF8))[BY_KEY]["cases"] : new JSONClass();
            foreach (JSONNode entry in DataFile("stockdeck/list")["stock_deck_list"].Childs)
            {
                JSONNode loaded = cases[entry["deck_id"].Value];
                var deck = new StockDeck
                {
                    Entry = (JSONClass)JSON.Parse(entry.ToString()),
                    Leader = loaded["leader_card_uqid"].Value,
                    Cards = loaded["card_uqid"] as JSONArray ?? new JSONArray(),
                };
                Totals(deck, user);
                stock.Add(deck);
            }
            mStock[user] = stock;
            return stock;
        }

        /// <summary>A stored deck's totals from its cards: cost, HP, and the attack of its gods, demons and dragons.</summary>
        private void Totals(StockDeck deck, string user)
        {
            int cost = 0, hp = 0, attack = 0;
            foreach (JSONNode uqid in deck.Cards.Childs)
            {
                JSONNode card = BoxCard(uqid.Value, user);
                if (card == null) { continue; }
                cost += card["cost"].AsInt;
                hp += card["hp"].AsInt;
                string tribe = card["tribe"].Value;
                if (tribe == "GOD" || tribe == "DEMON" || tribe == "DRAGON") { attack += card["attack"].AsInt; }
            }
            deck.Entry["deck_cost"].AsInt = cost;
            deck.Entry["total_hp"].AsInt = hp;
            deck.Entry["total_attack"].AsInt = attack;
        }

        /// <summary>The user's deck of that type and number as /deck/list gives it (a copy): the one the user set, else a new player's first deck as deck 1, else the data file's.</summary>
        private JSONNode Deck(string user, string deckType, string deckNo)
        {
            JSONNode kept;
            if (mDecks.TryGetValue(user + " " + deckType + " " + deckNo, out kept)) { return JSON.Parse(kept.ToString()); }
            if (deckType == NORMAL_DECK && deckNo == "1" && mFirstDecks.TryGetValue(user, out kept))
            {
                var first = (JSONClass)JSON.Parse(DataFile("deck/list")["deck"]["list"][0].ToString());
                var uqids = new JSONArray();
                foreach (JSONNode card in kept.Childs) { uqids.Add(card["card_uqid"].Value); }
                first["leader_card_uqid"] = kept[kept.Count - 1]["card_uqid"].Value;
                first["card_uqid"] = uqids;
                return first;
            }
            foreach (JSONNode listed in DataFile("deck/list")[deckType == NORMAL_DECK ? "deck" : deckType + "_deck"]["list"].Childs)
            {
                if (listed["deck_no"].Value == deckNo) { return JSON.Parse(listed.ToString()); }
            }
            var deck = new JSONClass();
            deck["deck_no"] = deckNo;
            deck["card_uqid"] = new JSONArray();
            return deck;
        }

        /// <summary>The oldest stored deck that is no favourite, or null.</summary>
        private static StockDeck Oldest(List<StockDeck> stock)
        {
            StockDeck oldest = null;
            foreach (StockDeck deck in stock)
            {
                if (deck.Entry["favorite"].AsBool) { continue; }
                if (oldest == null || deck.Entry["save_time"].AsDouble < oldest.Entry["save_time"].AsDouble) { oldest = deck; }
            }
            return oldest;
        }

        /// <summary>The storage's status: its oldest non-favourite deck (none: no name) and its count.</summary>
        private static JSONNode StockStatus(List<StockDeck> stock)
        {
            var status = new JSONClass();
            StockDeck oldest = Oldest(stock);
            status["oldest_deck_id"].AsInt = oldest != null ? oldest.Entry["deck_id"].AsInt : 0;
            if (oldest != null) { status["oldest_deck_name"] = oldest.Entry["name"].Value; }
            status["stock_cnt"].AsInt = stock.Count;
            return status;
        }
    }
}
