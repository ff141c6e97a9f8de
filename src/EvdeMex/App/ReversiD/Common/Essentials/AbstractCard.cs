using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// The card data every card model shares (ICard): identity, stats and the two skills.
    /// Parse reads the common keys of a card node ("card_id", "card_uqid", "asset_id", "name",
    /// "tribe", "card_type", "hp", "attack", "level", "max_level", "character_voice",
    /// "has_rich_voice") and then the skills ("skill1" primary, "skill2" secondary) through
    /// ParseSkills, which each subclass gives the summoned-card factory it needs.
    /// </summary>
    public abstract class AbstractCard : ICard
    {
        [Newtonsoft.Json.JsonProperty] public string Id { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public string AssetId { get; protected set; }
        public string UqId { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public string Name_JP { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public Tribe Tribe { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public int CardType { get; protected set; }
        public int HP { get; protected set; }
        public int ATK { get; protected set; }
        public int Level { get; protected set; }
        [Newtonsoft.Json.JsonProperty] public int MaxLevel { get; protected set; }
        public bool IsMaxLevel { get { return Level >= MaxLevel; } }
        public string CharacterVoice { get; protected set; }
        public bool HasRichVoice { get; protected set; }

        [Newtonsoft.Json.JsonProperty] public ISkillDef Skill_Primary { get; protected set; }
        public int SkillLevel_Primary { get { return Skill_Primary == null ? 0 : Skill_Primary.Level; } }
        public int MaxSkillLevel_Primary { get { return Skill_Primary == null ? 0 : Skill_Primary.MaxLevel; } }
        public string SkillID_Primary { get { return Skill_Primary == null ? null : Skill_Primary.Id; } }
        public string SKillUqId_Primary { get { return Skill_Primary == null ? null : Skill_Primary.UqId; } }
        public string SkillName_Primary { get { return Skill_Primary == null ? null : Skill_Primary.Name; } }
        public SkillType SkillType_Primary { get { return Skill_Primary == null ? default(SkillType) : Skill_Primary.Type; } }

        [Newtonsoft.Json.JsonProperty] public ISkillDef Skill_Secondary { get; protected set; }
        public int SkillLevel_Secondary { get { return Skill_Secondary == null ? 0 : Skill_Secondary.Level; } }
        public int MaxSkillLevel_Secondary { get { return Skill_Secondary == null ? 0 : Skill_Secondary.MaxLevel; } }
        public string SkillID_Secondary { get { return Skill_Secondary == null ? null : Skill_Secondary.Id; } }
        public string SKillUqId_Secondary { get { return Skill_Secondary == null ? null : Skill_Secondary.UqId; } }
        public string SkillName_Secondary { get { return Skill_Secondary == null ? null : Skill_Secondary.Name; } }
        public SkillType SkillType_Secondary { get { return Skill_Secondary == null ? default(SkillType) : Skill_Secondary.Type; } }

        /// <summary>
        /// Reads the common card keys, then the skills. Missing keys leave their defaults.
        /// </summary>
        protected virtual void Parse(JSONNode json)
        {
            if (json == null)
            {
                return;
            }
            Id = json["card_id"] != null ? json["card_id"].Value : null;
            UqId = json["card_uqid"] != null ? json["card_uqid"].Value : null;
            AssetId = json["asset_id"] != null ? json["asset_id"].Value : Id;
            Name_JP = json["name"] != null ? json["name"].Value : null;
            Tribe = Models.AppModel.ParseEnum(json, "tribe", Tribe.UNKNOWN);
            CardType = json["card_type"] != null ? json["card_type"].AsInt : 0;
            HP = json["hp"] != null ? json["hp"].AsInt : 0;
            ATK = json["attack"] != null ? json["attack"].AsInt : 0;
            Level = json["level"] != null ? json["level"].AsInt : 0;
            MaxLevel = json["max_level"] != null ? json["max_level"].AsInt : 0;
            CharacterVoice = json["character_voice"] != null ? json["character_voice"].Value : null;
            HasRichVoice = json["has_rich_voice"] != null && json["has_rich_voice"].AsBool;
            ParseSkills(json);
        }

        /// <summary>
        /// Reads "skill1" and "skill2"; each subclass passes the factory for summoned cards.
        /// </summary>
        protected abstract void ParseSkills(JSONNode json);

        /// <summary>
        /// Builds the primary and secondary skills from "skill1" and "skill2"; a missing skill is
        /// NullSkillDef.Instance, which the battle code compares against. Each skill's unique id
        /// is the card's UqId (the records find the skill's card by it); IsPrimary tells the two apart.
        /// </summary>
        protected void ParseSkills_Internal(JSONNode json, ISummonedCardFactory factory)
        {
            var primary = json["skill1"];
            Skill_Primary = (primary == null || primary["id"] == null) ? (ISkillDef)NullSkillDef.Instance
                : ImmutableSkillModel.InitializeWithJSON(primary, true, UqId, factory);
            var secondary = json["skill2"];
            Skill_Secondary = (secondary == null || secondary["id"] == null) ? (ISkillDef)NullSkillDef.Instance
                : ImmutableSkillModel.InitializeWithJSON(secondary, false, UqId, factory);
        }
    }
}
