/*
 * A placeholder skill with fixed identity values: id "0", name "NullSkill", an empty description
 * and an unknown type. It reports false for the combo, trap and aura checks. It is built from
 * NullSkillDef.Instance with every other base argument null. Its ToString prints the name, id,
 * primary or combo role, unique id and dead flag.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class NullSkill : Skill
    {
        public static readonly string STRING_EXP = "NullSkill";

        /// <summary>
        /// The parameterless constructor lets JSON deserialization rebuild the placeholder without
        /// any definition data.
        /// </summary>
        [JsonConstructor]
        public NullSkill()
            : base(NullSkillDef.Instance, null, null, null, null)
        {
        }

        public override string Id
        {
            get
            {
                return "0";
            }
        }
        public override string Name
        {
            get
            {
                return STRING_EXP;
            }
        }
        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// JsonIgnore keeps these constant flags out of serialized output, since they come from the
        /// class and not from stored state.
        /// </summary>
        [JsonIgnore]
        public override bool Comboable
        {
            get
            {
                return false;
            }
        }

        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.UNKNOWN; }
        }

        [JsonIgnore]
        public override bool IsTrap
        {
            get { return false; }
        }

        [JsonIgnore]
        public override bool IsAura
        {
            get { return false; }
        }

        public override string ToString()
        {
            // Two placeholders depend on IsPrimary, so a primary skill shows "Primary" and "yes"
            // and a combo skill shows "COMBO" and "no".
            return string.Format("{0}<{1}> <{2}> {3}\n        primary: {4}\n\t\tIsDead: {5}", Name, Id, IsPrimary ? "Primary" : "COMBO", UqId, IsPrimary ? "yes" : "no", this.IsDead);
        }
    }
}
