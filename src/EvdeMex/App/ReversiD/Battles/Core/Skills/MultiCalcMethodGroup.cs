/*
 * Composite whose turn value is the product of its children's values in list order. Hash and
 * equality are recomputed over the children, and equality is restricted to other instances of this
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class MultiCalcMethodGroup : CalcMethodGroup
    {

        public MultiCalcMethodGroup(params ICalcMethod[] calcMethods)
            : base(calcMethods)
        {

        }

        [Newtonsoft.Json.JsonConstructor]
        public MultiCalcMethodGroup(List<ICalcMethod> methods, int hash)
        : base(methods, hash)
        {

        }
        /// <summary>
        /// Example: children valued 2, 0.5 and 3 give 3. An empty list makes Aggregate throw
        /// InvalidOperationException.
        /// </summary>
        public override float Value(Models.ModelVisitor turnModel) { return Methods.Select(m => m.Value(turnModel)).Aggregate((a, b) => a * b); }

        public override int GetHashCode()
        {
            int hash = 17;
            Methods.ForEach(i => hash *= 23 + i.GetHashCode());
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            var other = obj as MultiCalcMethodGroup;
            return other != null && other.Methods.SequenceEqual(Methods);
        }

        static Func<float, float, float> did;
    }
}
