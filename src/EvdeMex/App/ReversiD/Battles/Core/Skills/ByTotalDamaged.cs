/*
 * Four calculation methods scale damage dealt this turn by a factor. ByTotalDamaged and
 * ByProtectedDamaged both multiply the turn model's total damage to the opponent, including
 * protection. ByPhysicalDamaged reads the ATK entry of the damage registry, and BySkillDamaged
 * reads the skill-damage-with-protection entry. Factors come from JSON or Newtonsoft.Json, and the
 * parameterless Value of three of them returns the raw factor.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    //アフロキャットのような与ダメージに応じて変化するスキルの計算式クラス
    public class ByTotalDamaged : AbstractCalcMethod
    {
        public ByTotalDamaged(JSONNode param)
        {
            _value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByTotalDamaged(float value)
        {
            _value = value;
        }

        public override float Value() { return _value; }
        /// <summary>
        /// Example: 350 total damage with a factor of 0.2 yields 70.
        /// </summary>
        public override float Value(ModelVisitor turnModel) { return turnModel.TotalDMG_ToOpponent_WithProtection * _value; }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ByTotalDamaged;
            return other != null && _value.IsEqualsFloat(other._value);
        }
    }

    //ダスティフォレストドラゴンのような与ダメージに応じて変化するスキルの計算式クラス
    public class ByProtectedDamaged : AbstractCalcMethod
    {
        public ByProtectedDamaged(JSONNode param)
        {
            _value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByProtectedDamaged(float value)
        {
            _value = value;
        }

        /// <summary>
        /// Gives the same product as ByTotalDamaged.Value(ModelVisitor). Equality here only accepts
        /// ByProtectedDamaged instances, and the parameterless Value is not overridden.
        /// </summary>
        public override float Value(ModelVisitor turnModel) { return turnModel.TotalDMG_ToOpponent_WithProtection * _value; }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ByProtectedDamaged;
            return other != null && _value.IsEqualsFloat(other._value);
        }
    }

    public class ByPhysicalDamaged : AbstractCalcMethod
    {
        public ByPhysicalDamaged(JSONNode param)
        {
            _value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByPhysicalDamaged(float value)
        {
            _value = value;
        }

        public override float Value() { return _value; }
        /// <summary>
        /// Physical damage is the registry entry for DmgType.ATK times the factor; for example, 400
        /// with 0.5 gives 200.
        /// </summary>
        public override float Value(ModelVisitor turnModel) { return (float)turnModel.DmgRegistry.Value(DmgType.ATK) * _value; }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ByPhysicalDamaged;
            return other != null && _value.IsEqualsFloat(other._value);
        }
    }

    //QUENGANのような与ダメージに応じて変化するスキルの計算式クラス
    public class BySkillDamaged : AbstractCalcMethod
    {
        public BySkillDamaged(JSONNode param)
        {
            // The factor comes from the "per" key, defaulting to 100 when the key is absent, and
            // is passed through ResolveParamPercent.
            _value = BattleUtils.ResolveParamPercent(
                       SkillParamParser.Parse("per", param, 100f)
                   );
        }

        [Newtonsoft.Json.JsonConstructor]
        public BySkillDamaged(float value)
        {
            _value = value;
        }

        public override float Value() { return _value; }
        /// <summary>
        /// The registry value is truncated to an int before scaling, so 99.9 damage counts as 99;
        /// with a factor of 0.5 that gives 49.5.
        /// </summary>
        public override float Value(ModelVisitor turnModel) { return (int)turnModel.DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION) * _value; }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;
    }
}
