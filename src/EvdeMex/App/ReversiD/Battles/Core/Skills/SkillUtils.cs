using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// スキルの分類と検索
    /// What a skill is (protection, counter, clock, composite...) read from its definition, and
    /// the lookups of its condition and calc method through And/Or groups.
    /// </summary>
    public static class SkillUtils
    {
        /// <summary>
        /// The uqid of a child of a composite skill is the parent's followed by this and an index.
        /// </summary>
        public const string COMPOSITE_POSTFIX = "#composite";

        private class UqIdComparer : IEqualityComparer<ISkill>
        {
            public bool Equals(ISkill a, ISkill b)
            {
                if (ReferenceEquals(a, b)) return true;
                if (a == null || b == null) return false;
                return a.UqId == b.UqId && a.IsPrimary == b.IsPrimary;
            }

            public int GetHashCode(ISkill s)
            {
                return s == null ? 0 : (s.UqId ?? string.Empty).GetHashCode() ^ s.IsPrimary.GetHashCode();
            }
        }

        public static readonly IEqualityComparer<ISkill> SkillComparer = new UqIdComparer();

        public static bool IsSameSkill(ISkill skill, ISkillDef def)
        {
            return skill != null && def != null && skill.UqId == def.UqId && skill.IsPrimary == def.IsPrimary;
        }

        // ---- conditions and methods ----

        public static T GetCondition<T>(this ISkill skill) where T : class
        {
            return Skill.GetSkillCondition<T>(skill) as T;
        }

        public static T GetMethod<T>(this ISkill skill) where T : class
        {
            return Skill.GetSkillCalcMethod<T>(skill) as T;
        }

        public static ICalcMethod GetSkillCalcMethod<T>(this ISkill skill)
        {
            return Skill.GetSkillCalcMethod<T>(skill);
        }

        public static ISkillCondition GetSkillCondition<T>(this ISkill skill)
        {
            return Skill.GetSkillCondition<T>(skill);
        }

        // ---- verification ----

        /// <summary>
        /// Whether the skill plays the part: PR_S a protection, CTR_S a counter, CTR_T a counter
        /// set as a trap, HL_S a heal, PR_A a penetration, DSCL_S a dragon scale, PS_A / PS_S a
        /// poison, UND_S an undead, DMG_S a damage.
        /// </summary>
        public static bool SkillVerification(this ISkill skill, SkillVerificationType type)
        {
            if (skill == null) return false;
            switch (type)
            {
                case SkillVerificationType.PR_S: return skill.Type == SkillType.PROTECTION;
                case SkillVerificationType.CTR_S: return skill.Type == SkillType.COUNTER && !skill.IsTrap;
                case SkillVerificationType.CTR_T: return skill.Type == SkillType.COUNTER && skill.IsTrap;
                case SkillVerificationType.HL_S: return skill.Type == SkillType.HEAL;
                case SkillVerificationType.PR_A: return skill.Type == SkillType.PENETRATE;
                case SkillVerificationType.DSCL_S: return skill.Type == SkillType.DRAGON_SCALE;
                case SkillVerificationType.PS_A: return skill.Type == SkillType.POISON;
                case SkillVerificationType.PS_S: return skill.Type == SkillType.POISON && !skill.IsAura;
                case SkillVerificationType.UND_S: return skill.Type == SkillType.UNDEAD;
                case SkillVerificationType.DMG_S: return skill.Type == SkillType.DAMAGE || skill.Type == SkillType.DRAIN;
            }
            return false;
        }

        /// <summary>
        /// A skill that fires when its own piece is flipped.
        /// </summary>
        public static bool IsPieceFlippedTrigger(ISkillDef def)
        {
            return def != null && def.Condition != null && def.Condition.Contains("FlippedSelf");
        }

        /// <summary>
        /// A counter that answers both the normal attack and the skills.
        /// </summary>
        public static bool IsBothCounter(ISkill skill)
        {
            return skill != null && skill.Type == SkillType.COUNTER && GetProtectionType(skill.SkillDef) == ProtectionType.BOTH
                   && skill.SkillDef.InvokeTiming.Contains("5D") && skill.SkillDef.InvokeTiming.Contains("7D");
        }

        private static string ParamString(ISkillDef def, string key)
        {
            if (def == null || def.Param == null) return null;
            try
            {
                var node = SkillParamParser.ExtractJsonNode(key, def.Param);
                return node == null ? null : node.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// What a protection or counter guards: the "target" parameter ("atk", "skill", "both"),
        /// both when not given.
        /// </summary>
        public static ProtectionType GetProtectionType(ISkillDef def)
        {
            var v = ParamString(def, "target") ?? ParamString(def, "protection");
            if (string.IsNullOrEmpty(v)) return ProtectionType.BOTH;
            switch (v.ToLowerInvariant())
            {
                case "atk": return ProtectionType.ATK;
                case "skill": return ProtectionType.SKILL;
                case "dragon_scale": return ProtectionType.DRAGON_SCALE;
            }
            return ProtectionType.BOTH;
        }

        public static PenetrateType GetPenetrateType(ISkillDef def)
        {
            if (def == null || def.Type != SkillType.PENETRATE) return PenetrateType.UNKNOWN;
            var v = ParamString(def, "penetrate");
            return v != null && v.ToLowerInvariant() == "with_buff" ? PenetrateType.WITH_BUFF : PenetrateType.NO_BUFF;
        }

        /// <summary>
        /// The kind a parameter changer turns its target into, SkillType.NONE when none.
        /// </summary>
        public static SkillType GetSkillParamChangeType(ISkill skill)
        {
            var v = ParamString(skill == null ? null : skill.SkillDef, "skill");
            if (string.IsNullOrEmpty(v)) return SkillType.NONE;
            var t = CommonDefinition.EffectStrToSkillType(v);
            return t == SkillType.UNKNOWN ? SkillType.NONE : t;
        }

        public static bool IsChargeType(ISkillDef def)
        {
            return def != null && def.Method != null && def.Method.Contains("Charge");
        }

        // ---- clocks ----

        /// <summary>
        /// A skill definition with a "clock" parameter is a life time ("lifetime": the skill lives
        /// that many turns) or a clock bomb ("bomb": the skill fires when it reaches 0); it is
        /// wrapped in its clock definition, the others are kept as they are.
        /// </summary>
        public static ISkillDef ReplaceSkillDefForClockSkill(ISkillDef def)
        {
            if (def == null || def is AbstractClockSkillDef || def is NullSkillDef) return def;
            var type = ParamString(def, "clock.type");
            if (string.IsNullOrEmpty(type)) return def;
            switch (type.ToLowerInvariant())
            {
                case "lifetime":
                case "life_time":
                    return new LifeTimeClockDef(def);
                case "bomb":
                case "clockbomb":
                case "clock_bomb":
                    return new ClockBombDef(def);
            }
            return def;
        }

        public static ClockViewType GetClockSkillType(ISkillDef def)
        {
            if (def is LifeTimeClockDef || def is LifeTimeWatcherDef) return ClockViewType.LIFETIME;
            if (def is ClockBombDef || def is ClockBombWatcherDef) return ClockViewType.CLOCK_BOMB;
            return ClockViewType.UNKNOWN;
        }

        public static ClockViewType GetClockSkillType(ISkill skill)
        {
            return skill == null ? ClockViewType.UNKNOWN : GetClockSkillType(skill.SkillDef);
        }

        public static bool IsLifeTimeClockSkill(this ISkill skill)
        {
            return skill != null && skill.SkillDef is LifeTimeClockDef;
        }

        public static bool IsLifeTimeWatcherSkill(ISkill skill)
        {
            return skill != null && skill.SkillDef is LifeTimeWatcherDef;
        }

        public static bool IsClockBombSkill(ISkill skill)
        {
            return skill != null && (skill.SkillDef is ClockBombDef || skill.SkillDef is ClockBombWatcherDef);
        }

        /// <summary>
        /// Haste runs before delay.
        /// </summary>
        public static int GetHasteDelayPriority(ISkill skill)
        {
            return skill == null ? int.MaxValue : skill.Type == SkillType.HASTE ? 0 : skill.Type == SkillType.DELAY ? 1 : 2;
        }

        // ---- composite ----

        public static bool IsCompositeSkill(ISkill skill)
        {
            return skill != null && skill.IsComposite;
        }

        public static bool HasCompositeSkillUqIDPostfix(this ISkill skill)
        {
            return skill != null && skill.UqId != null && skill.UqId.Contains(COMPOSITE_POSTFIX);
        }

        public static string TrimCompositeSkillUqIDPostfix(string uqid)
        {
            if (uqid == null) return null;
            var i = uqid.IndexOf(COMPOSITE_POSTFIX, StringComparison.Ordinal);
            return i < 0 ? uqid : uqid.Substring(0, i);
        }

        // ---- misc ----

        /// <summary>
        /// The group of a skill id: its id without the level ("DMG_S3_2" gives "DMG_S3").
        /// </summary>
        public static string ToSkillGroupID(string skillID)
        {
            if (string.IsNullOrEmpty(skillID)) return skillID;
            var parts = skillID.Split('_');
            return parts.Length > 2 ? string.Join("_", parts.Take(2)) : skillID;
        }

        /// <summary>
        /// amount elements drawn without repeat, the same for the same seed.
        /// </summary>
        public static List<T> GetRandomElements<T>(int seed, List<T> list, int amount)
        {
            var rnd = new Random(seed);
            return list.OrderBy(x => rnd.Next()).Take(amount).ToList();
        }
    }
}
