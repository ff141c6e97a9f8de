// Stand-in for the game's server (not the real server's code), the card box's busy cards and the VC items: each card
// of the box that /deck/list (and /cardbox/list) serves, a power-up's card_after and an evolved card is busy (is_busy)
// while it is in one of the user's decks (normal, cup and class match decks, as the user set them); /vc/recovery,
// /vc/continuegame and /vc/addcardboxslot take the price vc/itemlist gives their item from the user's kept VC (a
// spend it can't pay refused: Server.State.cs), and the expansion raises the user's kept box limit (max_box_slot)
// by the step of its data file, which member/getuserdata then gives.
using System.Collections.Generic;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string VC_ROOT = "/vc/";
        // The deck types of deck/list besides the normal decks (their lists: "<type>_deck").
        private static readonly string[] DECK_TYPES = { NORMAL_DECK, "cup", "class_match" };

        /// <summary>The card box's and the VC items' paths (called under the users' lock, after the path's own answer).</summary>
        private void CardBox(string path, string me, JSONNode data)
        {
            switch (path)
            {
                case "/deck/list":
                case "/cardbox/list":
                    {
                        HashSet<string> busy = InDecks(me);
                        foreach (JSONNode card in (path == "/deck/list" ? data["card_box"]["card"] : data["card"]).Childs) { card["is_busy"].AsBool = busy.Contains(card["card_uqid"].Value); }
                    }
                    break;
                case "/cardbox/powerup":
                    if (data["card_after"] != null) { data["card_after"]["is_busy"].AsBool = InDecks(me).Contains(data["card_after"]["card_uqid"].Value); }
                    break;
                case "/cardbox/evolution":
                    data["is_busy"].AsBool = InDecks(me).Contains(data["card_uqid"].Value);
                    break;
                case "/vc/recovery":
                case "/vc/continuegame":
                case "/vc/addcardboxslot":
                    foreach (JSONNode item in DataFile("vc/itemlist")["item"].Childs)
                    {
                        if (VC_ROOT + item["item_id"].Value == path) { data["vc_after"].AsDouble = data["vc_before"].AsDouble - item["price"].AsDouble; }
                    }
                    break;
            }
        }

        /// <summary>The card_uqids of the user's decks: each deck of deck/list's and each the user set, as Deck gives it.</summary>
        private HashSet<string> InDecks(string user)
        {
            user = user ?? string.Empty;
            var uqids = new HashSet<string>();
            JSONNode file = DataFile("deck/list");
            foreach (string type in DECK_TYPES)
            {
                var numbers = new HashSet<string>();
                foreach (JSONNode deck in file[type == NORMAL_DECK ? "deck" : type + "_deck"]["list"].Childs) { numbers.Add(deck["deck_no"].Value); }
                foreach (string key in mDecks.Keys)
                {
                    string[] parts = key.Split(' ');
                    if (parts[0] == user && parts[1] == type) { numbers.Add(parts[2]); }
                }
                foreach (string number in numbers)
                {
                    foreach (JSONNode uqid in Deck(user, type, number)["card_uqid"].Childs) { uqids.Add(uqid.Value); }
                }
            }
            return uqids;
        }
    }
}
