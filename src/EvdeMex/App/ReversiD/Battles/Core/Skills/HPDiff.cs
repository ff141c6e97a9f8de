/*
 * Computes the fraction of a side's maximum HP that has been lost, times a configured factor,
 * rounded to two decimals. The factor ("absl") and the side ("target") come from JSON or
 * Newtonsoft.Json, and the maximum comes from the damage registry's total-HP entries.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils.Essentials;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class HPDiff : AbstractCalcMethod
    {
        /// <summary>
        /// 
        /// {1 - Max(target領域の現在のHP, 0) / (target領域の最大HP)} * param を小数第2位で丸める
        /// 
        /// </summary>
        public HPDiff(JSONNode param)
        {
            value = SkillParamParser.Parse("absl", param, 0);
            target = SkillParamParser.Parse("target", param, SkillTarget.UNKNOWN);
        }

        [Newtonsoft.Json.JsonConstructor]
        public HPDiff(float value, SkillTarget target)
        {
            this.value = value;
            this.target = target;
        }

        public override float Value(ModelVisitor turnModel)
        {
            // SELF reads the own total-HP entry, while any other target, including UNKNOWN, reads
            // the enemy entry.
            int maxHp = (target == SkillTarget.SELF) ? (int)turnModel.DmgRegistry.Value(DmgType.SELF_INCLEASED_TOTAL_HP) : (int)turnModel.DmgRegistry.Value(DmgType.ENEMY_INCLEASED_TOTAL_HP);
            int currentHp = turnModel.CalculateHP(target, DamageCalculationContext.CALUCULATE_ALL);
            // Negative current HP is clamped to 0, so the loss fraction tops out at 1. For
            // example, 300 of 1200 HP left with factor 2 gives (1 − 0.25) × 2 = 1.5.
            float percent = (1 - ((float)STMath.Max(0, currentHp) / maxHp)) * value;
            double a = Math.Pow(10, 2);
            // Rounds half away from zero at two decimals: 0.125 becomes 0.13 and -0.125 becomes
            // -0.13.
            return (float)(percent > 0 ? Math.Floor(percent * a + 0.5) / a : Math.Ceiling(percent * a - 0.5) / a);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + value.GetHashCode();
            hash = hash * 23 + target.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            var other = obj as HPDiff;
            if (other == null) { return false; }
            return other.value.IsEqualsFloat(value) && other.target == target;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly float value;
        [Newtonsoft.Json.JsonProperty]
        readonly SkillTarget target;
    }
}
