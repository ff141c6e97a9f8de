/*
 * Returns one of two multipliers depending on whether a named skill condition holds. On every
 * Value call the condition class is looked up by name in this namespace and created. If it can be
 * invoked for the skill and turn, mlt_toggle_on is returned, otherwise mlt_toggle_off. When read
 * from JSON, both multipliers default to 1.0 and the condition name to DefaultCondition.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class ToggleValue : AbstractCalcMethod
    {
        [JsonProperty]
        private readonly float _mlt_toggle_on;

        [JsonProperty]
        private readonly float _mlt_toggle_off;

        [JsonProperty]
        private readonly string _toggle_by;


        public ToggleValue(JSONNode param)
        {
            _mlt_toggle_on = SkillParamParser.Parse("mlt_toggle_on", param, 1.0f);
            _mlt_toggle_off = SkillParamParser.Parse("mlt_toggle_off", param, 1.0f);
            _toggle_by = SkillParamParser.Parse<string>("toggle_by", param, "DefaultCondition");
        }

        [JsonConstructor]
        public ToggleValue(float mlt_toggle_on, float mlt_toggle_off, string toggle_by)
        {
            _mlt_toggle_on = mlt_toggle_on;
            _mlt_toggle_off = mlt_toggle_off;
            _toggle_by = toggle_by;
        }

        public override float Value(ModelVisitor turnModel, ISkill skill)
        {
            ISkillCondition _condition = null;
            // Any failure to resolve or create the type is swallowed and leaves _condition null,
            // so the off multiplier is used. Failures include an unknown name, no parameterless
            // constructor, or a type that is not an ISkillCondition.
            try
            {
                // With only a namespace-qualified name, Type.GetType searches just the calling
                // assembly and the core library, so the condition class must be found there.
                string typestr = @"EvdeMex.App.ReversiD.Battles.Core.Skills." + _toggle_by;
                Type t = Type.GetType(typestr);
                _condition = (ISkillCondition)Activator.CreateInstance(t);
            } catch (Exception) { }

            if (_condition != null && _condition.CanInvoke(skill, turnModel, null, false))
            {
                return _mlt_toggle_on;
            }
            return _mlt_toggle_off;
            
        }

        public override int GetHashCode()
        {
            // Combines the three fields with the 17/23 multiply-add pattern, so instances that
            // Equals treats as equal get the same hash.
            int hash = 17;
            hash = hash * 23 + this._mlt_toggle_on.GetHashCode();
            hash = hash * 23 + this._mlt_toggle_off.GetHashCode();
            hash = hash * 23 + this._toggle_by.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            ToggleValue toggle = obj as ToggleValue;
            if (toggle == null)
            {
                return false;
            }
            // The float fields are compared with exact ==, so 1.0 and 1.0000001 count as
            // different. The condition name uses ordinal string equality.
            return toggle._mlt_toggle_on == this._mlt_toggle_on &&
                toggle._mlt_toggle_off == this._mlt_toggle_off &&
                toggle._toggle_by == this._toggle_by;
        }
    }
}
