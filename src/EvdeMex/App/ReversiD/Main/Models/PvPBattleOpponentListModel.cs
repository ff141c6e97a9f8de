/*
 * Holds the opponents from a PvP opponent response, built from JSON or from a ready list. When
 * parsed, the response-level play server and ticket are handed to every opponent. The list can be
 * enumerated, indexed, or have every opponent's friend flag set at once.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class PvPBattleOpponentListModel : AppModel, IEnumerable
    {
        public PvPBattleOpponentListModel()
        {
            this.mOpponents = new List<PvPBattleOpponentModel> ();
        }

        public PvPBattleOpponentListModel(JSONNode node)
        {
            Parse(node);
        }
            
        /// <summary>
        /// Keeps the given list as is. The play server is copied from the first opponent and stays
        /// null for an empty list; Ticket is not set here.
        /// </summary>
        public PvPBattleOpponentListModel(List<PvPBattleOpponentModel> list)
        {
            mOpponents = list;
            if (mOpponents.Count > 0)
            {
                this.PlayServer = list [0].PlayServer;
            }
        }

        public int Count
        {
            get
            {
                return this.mOpponents.Count;
            }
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

        public PvPBattleOpponentModel this [int index]
        {
            get
            {
                return this.mOpponents [index];
            }
        }

        public void ChangeIsFriends(bool isFriend)
        {
            if (this.mOpponents == null)
            {
                return;
            }

            foreach (var item in mOpponents)
            {
                item.ChangeIsFriend(isFriend);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<PvPBattleOpponentModel> (this.mOpponents);
        }

        protected void Parse(JSONNode node)
        {
            this.PlayServer = ParseJSONValue<string>(node, "play_server", null);

            this.Ticket = ParseJSONValue<string>(node, "ticket", null);
            // A fresh list is created even when "opponent" is absent, so Count gives 0 instead of
            // failing.
            mOpponents = new List<PvPBattleOpponentModel> ();
            if (ValidateJSONValue (node, "opponent"))
            {
                JSONArray nodeList = node["opponent"].AsArray;
                foreach (JSONNode nd in nodeList)
                {
                    // Play server and ticket are read before this loop so each opponent receives
                    // the list-level values.
                    PvPBattleOpponentModel model = new PvPBattleOpponentModel (PlayServer, Ticket, nd);
                    mOpponents.Add (model);
                }
            }
        }

        protected List<PvPBattleOpponentModel> mOpponents;
    }
}
