/*
 * Provides the base for skill calculation methods plus three simple implementations built from
 * skill JSON. AbstractCalcMethod gives every Value overload a neutral default: zero, an empty list
 * or null, while Value<T>() throws. Each subclass therefore overrides only the overloads it
 * supports. It also offers static helpers that turn JSON strings into enum values. NullCalcMethod
 * yields zero, MockCalcMethod keeps a message string, and DefaultCalcMethod keeps a float resolved
 * from the "param" entry; each defines equality on its stored value.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Battles.Core.Models;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Utils;
    using SimpleJSON;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class AbstractCalcMethod : ICalcMethod
    {
        protected AbstractCalcMethod()
        {
        }

        /// <summary>
        /// Reads param[propName] and upper-cases it before parsing, so JSON "self" maps to member
        /// SELF. The parse itself is case-sensitive, so enum members must be upper case. When the
        /// property is absent, only "target" and "tribe" get defaults; any other name throws, and
        /// the message carries the whole param node.
        /// </summary>
        protected static T ToEnum<T>(string propName, JSONNode param)
        {
            if (string.IsNullOrEmpty(propName))
            {
                throw new Exception("invalid property name");
            }

            if (param[propName] != null)
            {
                return (T)Enum.Parse(typeof(T), param[propName].Value.ToUpperInvariant());
            }
            else
            {
                switch (propName)
                {
                    case "target":
                        // NOTE: "target"省略時のデフォルト値を決定するのがここだけってのが無責任に感じるよ・・・
                        return (T)Enum.Parse(typeof(T), "SELF");
                    case "tribe":
                        // NOTE: "tribe"省略時のデフォルト値を決定するのがここだけってのが無責任に感じるよ・・・
                        return (T)Enum.Parse(typeof(T), "ALL");
                    default:
                        throw new Exception(string.Format("invalid skill enum : {0}", param));
                }
            }
        }

        /// <summary>
        /// A null string falls back to the first name the enum declares. Parsing ignores case, so
        /// "self" and "SELF" give the same member.
        /// </summary>
        protected static T StringToEnum<T>(string str)
        {
            str = str ?? Enum.GetNames(typeof(T))[0];
            return (T)Enum.Parse(typeof(T), str, true);
        }

        public virtual float Value()
        {
            return 0F;
        }

        public virtual float Value(ModelVisitor turnModel)
        {
            return 0F;
        }

        public virtual float Value(ModelVisitor turnModel, ISkill skill)
        {
            return 0F;
        }

        public virtual IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
        {
            return new List<T>();
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers of this overload must handle null.
        /// </summary>
        public virtual List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills)
        {
            return null;
        }

        public virtual IBattleCard Value(ModelVisitor turnModel, IEnumerable<IBattleCard> collection)
        {
            return null;
        }

        /// <summary>
        /// Unlike the other overloads, this generic parameterless form has no neutral default and
        /// throws unless a subclass overrides it.
        /// </summary>
        public virtual T Value<T>()
        {
            throw new Exception("not support override.");
        }

        public virtual IEnumerable<IBattleCard> Value(IEnumerable<IBattleCard> cards)
        {
            return new List<IBattleCard>();
        }

        public virtual IEnumerable<ICell> Value(IEnumerable<ICell> cells, IEnumerable<ICellFilter> filters, ILocation center, Region skillRegion, RandomSeed seed)
        {
            return new List<ICell>();
        }
    }

    public class NullCalcMethod : AbstractCalcMethod
    {
        public NullCalcMethod()
            : base()
        { }

        public override float Value()
        {
            return 0;
        }

        /// <summary>
        /// Value() is always 0 here, so every NullCalcMethod instance shares one hash code and
        /// compares equal under Equals below.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Value().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as NullCalcMethod;
            if (item == null)
            {
                return false;
            }
            return item.Value() == this.Value();
        }
    }

    public class MockCalcMethod : AbstractCalcMethod
    {
        [Newtonsoft.Json.JsonProperty]
        private readonly string _value;

        public MockCalcMethod(JSONNode param)
            : base()
        {
            // MEMO: key:parameterがネストしている場合は取り出す
            var childs = param["param"] as JSONArray;
            // When "param" is a JSON array, param is replaced by the first child that has a
            // "message" key. Otherwise "message" is read from the "param" object itself.
            if (childs != null)
            {
                param = param["param"]
                    .Childs
                    .FirstOrDefault(n => n["message"] != null);
            }

            // For the array case, the message is read from that child directly.
            this._value = (string)(childs != null ? param["message"] : param["param"]["message"]);
        }

        /// <summary>
        /// Used by Json.NET when deserializing, which bypasses the JSON-node parsing above.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public MockCalcMethod(string value)
        {
            this._value = value;
        }

        public string Value_ForMock()
        {
            return _value;
        }

        public override int GetHashCode()
        {
            return this._value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as MockCalcMethod;
            if (item == null)
            {
                return false;
            }
            // Compares the stored messages by string equality, so two mocks built from the same
            // message are equal.
            return item.Value_ForMock() == this.Value_ForMock();
        }
    }

    public class DefaultCalcMethod : AbstractCalcMethod
    {
        [Newtonsoft.Json.JsonProperty]
        private readonly float value;

        public DefaultCalcMethod(JSONNode param)
        {
            // MEMO: key:parameterがネストしている場合は取り出す
            var childs = param["param"] as JSONArray;
            // With an array "param", the first child that has an "absl" key is resolved. Otherwise
            // the "param" node itself is passed to ResolveParam_ForCalcMethod.
            this.value = childs != null ?
                BattleUtils.ResolveParam_ForCalcMethod(param["param"].Childs.FirstOrDefault(child => child["absl"] != null)) :
                BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public DefaultCalcMethod(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// Exposes the same stored value that Value() returns.
        /// </summary>
        public float Mlt
        {
            get
            {
                return this.value;
            }
        }

        public override float Value()
        {
            return this.value;
        }

        public override float Value(ModelVisitor turnModel)
        {
            return this.value;
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as DefaultCalcMethod;
            if (item == null)
            {
                return false;
            }
            // Equality goes through ReversidUtils.IsEqualsFloat rather than a direct == on the
            // floats.
            return ReversidUtils.IsEqualsFloat(item.value, this.value);
        }
    }

}
