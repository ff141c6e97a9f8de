/*
 * Builds an ExtentionInfo for a skill definition. Only ids containing "SLU" produce a filled
 * record: its tribe and value are parsed from the skill's parameter string by SkillExtention. The
 * target is STAFF when the id contains "SLU_S" and PIECE for any other "SLU" id.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Interfaces;
// ReSharper disable InconsistentNaming
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;

namespace EvdeMex.App.ReversiD.Common
{
    /// <summary>
    /// The default value, with IsAvarable false, is what non-extension skills get.
    /// </summary>
    public struct ExtentionInfo
    {
        public bool IsAvarable;
        public Common.Essentials.Tribe Tribe;
        public float Value;
        public ExtentionTarget Target;
        public override string ToString()
        {
            return $"ExtentionInfo\n  IsAvarable:{IsAvarable}\n  Tribe:{Tribe}\n  Value:{Value}\n  Target:{Target}";
        }
    }

    public static class SkillExtendUtils
    {
        public static ExtentionInfo GetExtentionInfo(ISkillDef skillDef)
        {
            // The parameter string is only parsed for "SLU" skills, so other skills never reach
            // SkillExtention.
            if (!skillDef.Id.Contains(@"SLU")) return default(ExtentionInfo);
            var e = new SkillExtention(skillDef.ParamStr);
            return new ExtentionInfo()
            {
                IsAvarable = true,
                Tribe = e.Tribe,
                Value = e.Value,
                Target =
                    skillDef.Id.Contains("SLU_S")
                        ? ExtentionTarget.STAFF
                        : ExtentionTarget.PIECE
            };
        }
    }
}
