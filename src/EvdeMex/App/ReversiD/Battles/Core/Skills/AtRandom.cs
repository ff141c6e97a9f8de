/*
 * Holds an integer parameter that is read from JSON or restored by Newtonsoft.Json, and compares
 * instances by that integer alone. Its generic Value returns the type's default value.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Json中 "Method" : "AtRandom" の時、使用する
    /// </summary>
    public class AtRandom : AbstractCalcMethod
    {
        public AtRandom(JSONNode param)
        {
            // The int cast truncates the resolved parameter toward zero, so 2.9 becomes 2.
            _value = (int)BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public AtRandom(int value)
        {
            _value = value;
        }

        public override T Value<T>() { return default(T); }

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as AtRandom;
            if (other == null) { return false; }
            return other._value == _value;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly int _value;
    }
}
