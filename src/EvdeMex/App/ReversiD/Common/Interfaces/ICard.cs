/*
 * Read-only card contract: identity and asset ids, HP and ATK, level and its limit, tribe and
 * voice data. It also covers a primary and a secondary skill, each with a definition, level,
 * maximum level, id, name and type.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface ICard
    {
        string Id { get; }
        string AssetId { get; }
        string UqId { get; }
        int HP{ get; }
        int ATK { get; }
        int Level { get; }
        int MaxLevel { get; }
        bool IsMaxLevel { get; }
        string Name_JP { get; }
        string CharacterVoice { get; }
        Tribe Tribe { get; }
        bool HasRichVoice { get; }
        int CardType { get; }
        ISkillDef Skill_Primary { get; }
        int SkillLevel_Primary { get; }
        int MaxSkillLevel_Primary { get; }
        string SkillID_Primary { get; }
        /// <summary>
        /// Only the primary skill exposes a unique id; the secondary skill has no matching member.
        /// </summary>
        string SKillUqId_Primary { get; }
        string SkillName_Primary { get; }
        SkillType SkillType_Primary { get; }
        ISkillDef Skill_Secondary { get; }
        int SkillLevel_Secondary { get; }
        int MaxSkillLevel_Secondary { get; }
        string SkillID_Secondary { get; }
        string SkillName_Secondary { get; }
        SkillType SkillType_Secondary { get; }
    }
}
