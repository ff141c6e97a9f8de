namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using System.Linq;

    public static partial class SkillFactory
    {
        /// <summary>
        /// The calc method of a skill, by its name in the definition: several names joined by "*"
        /// multiply their values, by "+" add them, by "^" raise one to the other, and by ","
        /// stay separate; no name gives a value of 1.
        /// </summary>
        private static ICalcMethod Method(ISkillDef def)
        {
            var names = def.Method;
            if (string.IsNullOrEmpty(names))
            {
                return new AlwaysOne();
            }
            if (names.Contains('*'))
            {
                return new MultiCalcMethodGroup(MethodElements(names, '*', def));
            }
            if (names.Contains('+'))
            {
                return new PlusCalcMethodGroup(MethodElements(names, '+', def));
            }
            if (names.Contains('^'))
            {
                return new PowerCalcMethodGroup(MethodElements(names, '^', def));
            }
            if (names.Contains(','))
            {
                return new IndependentCalcMethodGroup(MethodElements(names, ',', def));
            }
            return SkillElement<ICalcMethod>(names, string.Empty, ConvertExtendParameter(def.Param, names));
        }

        private static ICalcMethod[] MethodElements(string names, char delimiter, ISkillDef def)
        {
            return ParseMultipleCalcMethods(names, delimiter, def)
                .Select(kv => SkillElement<ICalcMethod>(kv.Key, string.Empty, ConvertExtendParameter(kv.Value, kv.Key)))
                .ToArray();
        }
    }
}
