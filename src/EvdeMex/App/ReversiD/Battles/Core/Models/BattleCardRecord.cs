/*
 * Snapshots one battle card's identity and stats into a compact JSON record, either rebuilt from
 * saved JSON through the short-named constructor or taken from a live IBattleCard.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleCardRecord
    {
        [JsonProperty("uid")]
        public string UqId;

        [JsonProperty("id")]
        public string CharaId;

        [JsonProperty("l")]
        public int Level;

        [JsonProperty("atk")]
        public int ATK;

        [JsonProperty("hp")]
        public int HP;

        [JsonProperty("sl")]
        public int SkillLevel;

        [JsonProperty("cl")]
        public int ComboLevel;

        [JsonConstructor]
        public BattleCardRecord(string id, int l, int atk, int hp, int sl, int cl, string uid)
        {
            this.UqId = uid;
            this.CharaId = id;
            this.Level = l;
            this.ATK = atk;
            this.HP = hp;
            this.SkillLevel = sl;
            this.ComboLevel = cl;
        }

        public BattleCardRecord(IBattleCard card)
        {
            // A null card leaves every field at its default: null ids and zero stats.
            if (card == null) return;
            this.UqId = card.UqId;
            this.CharaId = card.Id;
            this.Level = card.Level;
            this.ATK = card.ATK;
            this.HP = card.HP;
            // A missing skill is stored as -1, which the ShouldSerialize methods below use to drop
            // "sl" or "cl" from the JSON.
            this.SkillLevel = (card.Skill_Primary != null) ? card.Skill_Primary.Level : -1;
            this.ComboLevel = (card.Skill_Secondary != null) ? card.Skill_Secondary.Level : -1;
        }

        /// <summary>
        /// Newtonsoft finds this method by its name; zero is still written, and only negative
        /// levels are left out.
        /// </summary>
        public bool ShouldSerializeSkillLevel()
        {
            return this.SkillLevel >= 0;
        }

        public bool ShouldSerializeComboLevel()
        {
            return this.ComboLevel >= 0;
        }
    }
}
