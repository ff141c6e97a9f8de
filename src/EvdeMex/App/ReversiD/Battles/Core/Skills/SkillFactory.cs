/*
 * Builds Skill objects from definitions by reflection. The names a definition gives for its start
 * condition, condition and effect become class names in the Skills namespace, and those classes
 * are created with the definition's JSON parameters. NullSkillDef and level-0 definitions give the
 * shared NullSkill. Create wraps every other result through RecordableSkill. A failure in any part
 * is rethrown with the definition id and the name that failed.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Utils.Essentials;
    using SimpleJSON;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static partial class SkillFactory
    {
        /// <summary>
        /// Created on first use, then returned for every NullSkillDef or level-0 definition.
        /// </summary>
        private static NullSkill nullSkill;
        public static Skill CreateNullSkill()
        {
            if (SkillFactory.nullSkill == null)
            {
                SkillFactory.nullSkill = new NullSkill();
            }
            return SkillFactory.nullSkill;
        }

        /// <summary>
        /// A null definition throws. The NullSkill is returned without the RecordableSkill wrapper.
        /// </summary>
        public static ISkill Create(ISkillDef def)
        {
            if (def == null)
            {
                throw new Exception("attempt to create Skill but def is null.");
            }
            var skill = CreateSkill(def);
            if (skill is NullSkill)
            {
                return skill;
            }
            skill = RecordableSkill.GetRecordableSkill(skill);
            return skill;
        }

		public static ISkill CreateSkill(ISkillDef def)
		{
			var nullSkill = SkillFactory.CreateNullSkill();
            if (def is NullSkillDef)
            {
                return nullSkill;
            }
            if (def.Level == 0)
            {
                return nullSkill;
            }
            var start = default(ISkillCondition);
            var cond = default(ISkillCondition);
            var effect = default(ISkillEffect);
            var method = default(ICalcMethod);
            try
            {
                start = ConditionStart(def.Condition_Start, def.Param);
            }
            catch (Exception e1)
            {
                throw new Exception($"the condition_start of 【{def.Id}/{def.Condition_Start}】 can't instantiate. since {e1}");
            }
            try
            {
                cond = Condition(def.Condition, def.Param);
            }
            catch (Exception e)
            {
                throw new Exception($"the condition of 【{def.Id}/{def.Condition}】 can't instantiate. since {e}");
            }
            try
            {
                effect = Effect(def);
                effect.SkillUqId = def.UqId;
                var clockDef = def as IClockSkillDef;
                // A clock definition whose type is not CONTENT replaces the effect built above
                // with a Clock built from the definition.
                if (clockDef != null && clockDef.ClockType != ClockType.CONTENT)
                {
                    effect = new Clock(def, clockDef.ClockType, clockDef.ParamStr);
                }
            }
            catch (Exception e2)
            {
                throw new Exception($"the effect of 【{def.Id}/{def.Effect}】 can't instantiate. since {e2}");
            }
            try
            {
                method = Method(def);
            }
            catch (Exception e3)
            {
                throw new Exception($"the method of 【{def.Id}/{def.Method}】 can't instantiate. since {e3}");
            }
            // When no start condition is named, start is null and the main condition is used in
            // its place. A condition name containing '#' gives null here, which the constructor
            // turns into NullCondition.
            var skill = new Skill(def, start ?? cond, cond, effect, method);
			return skill;
		}

        /// <summary>
        /// The full name is the namespace, then package, then className; for example, package
        /// "Effects." and class "Foo" give "...Skills.Effects.Foo". If any public constructor takes
        /// parameters, p is passed to Activator.CreateInstance; otherwise the parameterless
        /// constructor is used.
        /// </summary>
        private static T SkillElement<T>(string className, string package, params object[] p)
        {
            string name = "EvdeMex.App.ReversiD.Battles.Core.Skills." + package + className;
			var t = Type.GetType(name);
			var cons = t.GetConstructors();
			var hasParameterConstructor = cons.Any(cinfo => cinfo.GetParameters().Length > 0);
			return hasParameterConstructor ? (T)Activator.CreateInstance(t, p) : (T)Activator.CreateInstance(t);
		}

        private static string TrimExtendMeta(string param, string className)
        {
            return param.Replace($"@{className}", string.Empty);
        }

        private static JSONNode ConvertExtendParameter(JSONNode param, string className)
        {
            // The parameters are turned into text and parsed again only when "param" or "var" is
            // present; otherwise the node is returned as it is.
            if (param == null || (param["param"] == null && param["var"] == null)) return param;
			var strParam = param.ToString();
            return JSON.Parse(TrimExtendMeta(strParam, className));
        }
        
        private static ISkillEffect Effect(ISkillDef def)
        {
            var className = def.Effect;
            var param = def.Param;
			if (className.Contains('&'))
			{
				// A name with "&" builds one effect per part. Each part gets the parameter text
				// with the tags for that part removed.
				return new CompositeEffect(def, className.Split('&').Select(
					effectStr => SkillElement<ISkillEffect>(effectStr, "Effects.", param == null ? string.Empty : TrimExtendMeta(param.ToString(), effectStr))
				).ToArray());
			}
			// A single effect receives the parameter text as a string, which is empty when there
			// are no parameters. Conditions receive a parsed JSONNode instead.
			return SkillElement<ISkillEffect>(className, "Effects.", param == null ? string.Empty : TrimExtendMeta(param.ToString(), className));
        }

        /// <summary>
        /// Every name maps to the same def.Param node. A name that appears twice makes ToDictionary
        /// throw.
        /// </summary>
        private static Dictionary<string, JSONNode> ParseMultipleCalcMethods(string s, char delimiter, ISkillDef def)
        {
            var methodNames = s.Split(delimiter);
            var dictionary = methodNames.ToDictionary(m => m, m => def.Param);
            return dictionary;
        }

        private static ISkillCondition ConditionStart(string conds, JSONNode param)
        {
            return string.IsNullOrEmpty(conds) ? null : Condition(conds, param);
        }

        private static ISkillCondition Condition(string conds, JSONNode param)
        {
            if (string.IsNullOrEmpty(conds)) return new DefaultCondition();
            if (conds.Contains('#'))
            {
                return null;
            }
			else if (conds.Contains("&"))
			{
				return new AndCondGroup(conds.Split('&').Select(
                    condStr => SkillElement<ISkillCondition>(condStr, string.Empty, ConvertExtendParameter(param, condStr))
				).ToArray());
			}
			else if (conds.Contains("|"))
			{
				return new OrCondGroup(conds.Split('|').Select(
                    condStr => SkillElement<ISkillCondition>(condStr, string.Empty, ConvertExtendParameter(param, condStr))
		        ).ToArray());
            }
			return SkillElement<ISkillCondition>(conds, string.Empty, ConvertExtendParameter(param, conds));
        }
    }
}
