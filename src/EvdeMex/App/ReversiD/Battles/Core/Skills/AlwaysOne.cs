/*
 * Calculation method whose turn-dependent value is the constant 1, so it leaves a product
 * unchanged when it sits in a multiplying group.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class AlwaysOne : AbstractCalcMethod
    {
        public AlwaysOne()
        {
        }

        public override float Value(ModelVisitor turnModel) { return 1; }
        public override int GetHashCode() { return 1; }
        public override bool Equals(object obj)
        {
            var other = obj as AlwaysOne;
            if (other == null) { return false; }
            return (other.Value() == Value());
        }
    }
}
