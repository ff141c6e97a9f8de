/*
 * Records multiplicative enhancement values per skill, grouped by skill type, and combines the
 * values that match a skill later. Add appends an entry tagged with the skill's unique id and
 * primary flag. GetEnhanceTotal multiplies all matching values into one factor, which defaults to
 * 1. Calc splits the matches into a bonus product and a penalty product and passes both to a
 * callback. Entries are never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class EnhanceValueModel
    {
        /// <summary>
        /// Each list can hold several entries for the same skill, and lookups filter it by UqId and
        /// IsPrimary.
        /// </summary>
        private readonly Dictionary<SkillType, List<EnhanceValue>> _enhancedValues = new Dictionary<SkillType, List<EnhanceValue>>();

        private struct EnhanceValue
        {
            public string UqId { get; set; }
            public float Value { get; set; }
            public bool IsPrimarySkill { get; set; }
        }

        public void Add(ISkill skill, float value)
        {
            var skillType = skill.Type;

            if (!_enhancedValues.ContainsKey(skillType))
            {
                _enhancedValues[skillType] = new List<EnhanceValue>();
            }

            _enhancedValues[skillType].Add(new EnhanceValue
            {
                UqId = skill.UqId,
                IsPrimarySkill = skill.IsPrimary,
                Value = value
            });
        }

        public float GetEnhanceTotal(ISkill skill)
        {
            var total = 1f;

            if (!_enhancedValues.ContainsKey(skill.Type))
            {
                return total;
            }

            // Both the id and the primary flag must match, so the same id used as a primary and as
            // a non-primary skill is kept as two separate totals.
            var values = _enhancedValues[skill.Type].Where(ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary).Select(ev => ev.Value).ToList();

            if (values.Count == 0)
            {
                return total;
            }
            if (values.Count == 1)
            {
                return values[0];
            }

            // Matching values multiply together, so 1.2 and 0.5 give 0.6.
            total = values.Aggregate((a, b) => a * b);
            return total;
        }

        public void Calc(ISkill skill, Action<float, float> callback)
        {
            var bonus = 1f;
            var penalty = 1f;

            if (!_enhancedValues.ContainsKey(skill.Type))
            {
                callback(1f, 1f);
                return;
            }
            
            // This uses the same id-and-primary filter as GetEnhanceTotal, so bonus times penalty
            // equals that method's total.
            _enhancedValues[skill.Type].Where(ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary).Select(ev => ev.Value).ToList().ForEach(v =>
            {
                // A value of exactly 1 counts as a bonus but changes nothing. For example, 1.5,
                // 0.8 and 2 give a bonus of 3 and a penalty of 0.8.
                if (v >= 1)
                    bonus *= v;
                else
                    penalty *= v;
            });

            callback(bonus, penalty);
        }
    }
}
