/*
 * Works out a skill's sacrifice amount from the JSON parameters of its definition. A fixed value
 * found under "var" or "param" is used first. Otherwise the amount is a percentage of the deck's
 * total HP. With none of these keys present, or with only a percentage and no deck, the result is
 * 0.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Battles.Interfaces;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Utils.Essentials;
    using SimpleJSON;

    public static class Sacrifice
    {
        private static readonly string PARAM_ABSL = "sacrifice_absl";
        private static readonly string PARAM_RELATIVE = "sacrifice_per";

        public static int Calc(ISkillDef def, IDeck deck)
        {
            JSONNode node = def.Param;
            JSONNode node2 = node["var"];
            JSONNode node3 = node["param"];
            // "var" is checked before "param", and fixed amounts before percentages. The int cast
            // truncates a fixed value toward zero, so 12.9 gives 12.
            if ((node2 != null) && (node2[PARAM_ABSL] != null))
            {
                return (int) node2[PARAM_ABSL].AsFloat;
            }
            if ((node3 != null) && (node3[PARAM_ABSL] != null))
            {
                return (int) node3[PARAM_ABSL].AsFloat;
            }
            if (deck != null)
            {
                if ((node2 != null) && (node2[PARAM_RELATIVE] != null))
                {
                    // Example: a percentage of 15 with TotalHP 2000 gives 15 * 2000 * 0.01 = 300.
                    return STMath.RoundToInt(((node2[PARAM_RELATIVE].AsFloat * deck.TotalHP) * 1f) * 0.01f);
                }
                if ((node3 != null) && (node3[PARAM_RELATIVE] != null))
                {
                    return STMath.RoundToInt(((node3[PARAM_RELATIVE].AsFloat * deck.TotalHP) * 1f) * 0.01f);
                }
            }
            return 0;
        }

        /// <summary>
        /// Tests for the same four keys that Calc reads. Unlike Calc, it does not care whether a
        /// deck exists.
        /// </summary>
        public static bool HasSacrifice(JSONNode json)
        {
            if (json == null)
            {
                return false;
            }
            return (((json["var"][PARAM_ABSL] != null) || (json["var"][PARAM_RELATIVE] != null)) || (json["param"][PARAM_ABSL] != null)) || (json["param"][PARAM_RELATIVE] != null);
        }
    }
}
