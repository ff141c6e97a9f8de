/*
 * Base skill condition: a skill may invoke on its own side's turn while it is not prevented.
 * Subclasses reuse its region inversion, its case-insensitive enum parsing and its equality.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class DefaultCondition : ISkillCondition {
        public DefaultCondition() { }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return skill.Region == mVisitor.TurnRegion && !skill.IsPrevented;
        }

        /// <summary>
        /// Any region other than BLACK, including BOTH and UNKNOWN, maps to BLACK.
        /// </summary>
        protected static Region InvertRegion(Region region) {
            return region == Region.BLACK ? Region.WHITE : Region.BLACK;
        }

        /// <summary>
        /// Upper-cases the JSON value before parsing, so "self" matches SELF. A name with no match
        /// makes Enum.Parse throw.
        /// </summary>
        protected static T ToEnum<T>(JSONNode param) {
            return (T)Enum.Parse(typeof(T), param.Value.ToUpperInvariant());
        }

        public override int GetHashCode() {
            return base.GetType().FullName.GetHashCode();
        }

        /// <summary>
        /// Any DefaultCondition, subclasses included, counts as equal here. Subclasses that carry a
        /// count add their own comparison on top.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) { return false; }
            return obj as DefaultCondition != null;
        }
    }
}
