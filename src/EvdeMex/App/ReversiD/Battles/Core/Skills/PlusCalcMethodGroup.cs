/*
 * Composite whose turn value is the sum of its children's values; for example, 10, 5 and -3 give
 * 12.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class PlusCalcMethodGroup : CalcMethodGroup
    {

        public PlusCalcMethodGroup(params ICalcMethod[] calcMethods)
            : base(calcMethods)
        {

        }

        [Newtonsoft.Json.JsonConstructor]
        public PlusCalcMethodGroup(List<ICalcMethod> methods, int hash)
        : base(methods, hash)
        {

        }
        /// <summary>
        /// Aggregate without a seed throws InvalidOperationException when the group has no
        /// children.
        /// </summary>
        public override float Value(Models.ModelVisitor turnModel) { return Methods.Select(m => m.Value(turnModel)).Aggregate((a, b) => a + b); }

        static Func<float, float, float> dig;
    }
}
