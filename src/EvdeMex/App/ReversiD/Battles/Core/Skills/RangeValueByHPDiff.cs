/*
 * Interpolates between a minimum and a maximum by the ratio of a side's current HP to its
 * registered total HP. LESSER makes the value rise as HP falls; any other type makes it rise with
 * HP.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class RangeValueByHPDiff : AbstractCalcMethod
    {
        [JsonProperty]
        readonly SkillTarget _target;
        [JsonProperty]
        readonly HPDiffType _hpdiff;
        [JsonProperty]
        readonly float _min;
        [JsonProperty]
        readonly float _max;

        [JsonConstructor]
        public RangeValueByHPDiff(SkillTarget target, HPDiffType hpdiff, float min, float max)
        {
            _target = target;
            _hpdiff = hpdiff;
            _min = min;
            _max = max;
        }

        public override float Value (ModelVisitor turnModel)
        {
            // ENEMY reads the enemy total; every other target reads the self total. The int cast
            // drops fractions.
            float pieceTotalHP = _target == SkillTarget.ENEMY ? (int)turnModel.DmgRegistry.Value(DmgType.ENEMY_INCLEASED_TOTAL_HP) : (int)turnModel.DmgRegistry.Value(DmgType.SELF_INCLEASED_TOTAL_HP);
            float currentHP = turnModel.CalculateHP(_target, DamageCalculationContext.CALUCULATE_ALL);
            // With min 0.1, max 0.5 and 25 of 100 HP, LESSER gives 0.4 and the other type 0.2; a
            // zero total makes the float division yield Infinity or NaN.
            return _hpdiff == HPDiffType.LESSER ? _max - (_max - _min) * (currentHP / pieceTotalHP) : _min + (_max - _min) * (currentHP / pieceTotalHP);
        }
    }
}
