/*
 * Reads one PvP opponent on top of the shared user data: whether it is an NPC with its own deck,
 * the real-time flag, distance and class match win streak. Play server and ticket may come from
 * the enclosing list or from the opponent's own JSON.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class PvPBattleOpponentModel : UserModel, IPvPBattleOpponent, IUser
    {
        public PvPBattleOpponentModel(JSONNode node) : base(node)
        {}

        /// <summary>
        /// Play server and ticket are set before Parse so that its null checks keep these
        /// list-level values.
        /// </summary>
        public PvPBattleOpponentModel(string playServer, string ticket, JSONNode node)
        {
            this.PlayServer = playServer;
            this.Ticket = ticket;
            Parse(node);
        }

        public bool IsNPC
        {
            get;
            private set;
        }

        public string NPCDeckToken
        {
            get;
            private set;
        }

        public CardDeckModel NPCDeck
        {
            get;
            private set;
        }

        public bool RealTime
        {
            get;
            private set;
        }

        public string PlayServer
        {
            get;
            private set;
        }

        public string Ticket
        {
            get;
            private set;
        }

        public int Distance
        {
            get;
            private set;
        }

        public int ClassMatchContinuosWonCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Let callers swap the leader card and friend flag after parsing without reading the JSON
        /// again.
        /// </summary>
        public void ChangeLeaderCard(ImmutableCardModel newLeaderCard)
        {
            this.LeaderCard = newLeaderCard;
        }

        public void ChangeIsFriend(bool isFriend)
        {
            this.IsFriend = isFriend;
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse (node);
            IsNPC = ParseJSONValue<bool>(node, "is_npc", false);
            // An NPC entry must carry "npc_deck" with a "card" array; the deck is built from that
            // node with an unknown deck type. For other opponents the NPC token and deck stay
            // null.
            if (IsNPC)
            {
                NPCDeckToken = ParseJSONValue<string>(node, "npc_deck_token", null);

                JSONNode deckNode = node ["npc_deck"];
                CardBoxModel deckCardBox = new CardBoxModel (deckNode ["card"].AsArray);
                NPCDeck = new CardDeckModel (DeckType.UNKNOWN, deckNode, deckCardBox);
            }
            RealTime = ParseJSONValue<bool> (node, "realtime", false);
            Distance = ParseJSONValue<int> (node, "distance", 0);
            ClassMatchContinuosWonCount = ParseJSONValue<int>(node, "class_match_continuous_won_count", 0);
            // Falls back to the opponent's own "play_server" and "ticket" only when no value was
            // handed in before Parse ran.
            if (PlayServer == null)
            {
                PlayServer = ParseJSONValue<string>(node, "play_server", null);
            }
            if (Ticket == null)
            {
                Ticket = ParseJSONValue<string>(node, "ticket", null);
            }
        }
    }
}
