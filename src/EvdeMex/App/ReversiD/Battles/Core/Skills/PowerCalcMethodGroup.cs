/*
 * Composite that folds its children's turn values left to right through STMath.Pow, so values a, b
 * and c give Pow(Pow(a, b), c).
 */
using EvdeMex.App.ReversiD.Utils.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class PowerCalcMethodGroup : CalcMethodGroup
    {
        public PowerCalcMethodGroup(params ICalcMethod[] calcMethods)
            : base(calcMethods)
        {

        }

        [Newtonsoft.Json.JsonConstructor]
        public PowerCalcMethodGroup(List<ICalcMethod> methods, int hash)
         : base(methods, hash)
        {

        }
        /// <summary>
        /// Child order matters because the fold is left-associative. With no children, Aggregate
        /// throws InvalidOperationException.
        /// </summary>
        public override float Value(Models.ModelVisitor turnModel) { return Methods.Select(m => m.Value(turnModel)).Aggregate(STMath.Pow); }

        static Func<float, float, float> dif;
    }
}
