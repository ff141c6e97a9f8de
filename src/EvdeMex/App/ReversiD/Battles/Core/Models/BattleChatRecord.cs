/*
 * Holds one chat stamp sent during a battle. The JSON constructor restores it from its short keys,
 * and the other constructor builds it from battle state.
 */
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleChatRecord
    {
        [JsonProperty("u")]
        public string User;
        [JsonProperty("stid")]
        public string StampId;
        [JsonProperty("ms")]
        public int Time;

        [JsonConstructor]
        public BattleChatRecord(string u, string stid, int ms)
        {
            User = u;
            StampId = stid;
            Time = ms;
        }

        public BattleChatRecord(bool isHost, string id, int time)
        {
            // A host sender is stored as "h" and any other sender as "g".
            User = isHost ? "h" : "g";
            StampId = id.ToString();
            Time = time;
        }
    }
}
