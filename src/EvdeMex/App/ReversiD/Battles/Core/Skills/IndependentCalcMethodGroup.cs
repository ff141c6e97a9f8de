/*
 * Composite with no combining Value override, so its numeric Value calls throw. Children are
 * reached by position through the indexer, which throws for an out-of-range index.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class IndependentCalcMethodGroup : CalcMethodGroup
    {

        public IndependentCalcMethodGroup(params ICalcMethod[] calcMethods)
            : base(calcMethods)
        {

        }

        [Newtonsoft.Json.JsonConstructor]
        public IndependentCalcMethodGroup(List<ICalcMethod> methods, int hash)
         : base(methods, hash)
        {

        }

        public ICalcMethod this[int index] { get { return Methods[index]; } }
    }
}
