/*
 * Base for composite calculation methods that hold an ordered list of child methods. The params
 * constructor copies the children and folds their hashes into a cached hash, while the JSON
 * constructor restores the list and hash as stored. Most Value overloads throw unless a subclass
 * overrides the virtual ones; the card-list and cell overloads return empty lists. Children and
 * GetMethodByType give access to individual members.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public abstract class CalcMethodGroup : ICalcMethod
    {
        public CalcMethodGroup(params ICalcMethod[] calcMethods)
        {
            Methods = new List<ICalcMethod>(calcMethods);
            _hash = 17;
            // Each child multiplies the running hash by (23 + child hash). For example, children
            // hashing to 1 and 2 give 17 × 24 × 25 = 10200.
            Methods.ForEach(i => _hash *= 23 + i.GetHashCode());
        }

        [Newtonsoft.Json.JsonConstructor]
        public CalcMethodGroup(List<ICalcMethod> methods, int hash)
        {
            Methods = methods;
            _hash = hash;
        }

        [Newtonsoft.Json.JsonIgnore]
        public List<ICalcMethod> Children => Methods;

        [Newtonsoft.Json.JsonProperty]
        protected readonly List<ICalcMethod> Methods;
        [Newtonsoft.Json.JsonProperty]
        protected int _hash = 0;

        public virtual float Value() { throw invalidOperation; }
        public virtual float Value(ModelVisitor turnModel) { throw invalidOperation; }
        public virtual float Value(ModelVisitor turnModel, ISkill skill) { throw invalidOperation; }

        public virtual IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions) { throw invalidOperation; }
        public virtual List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills) { throw invalidOperation; }
        public Common.Interfaces.IBattleCard Value(ModelVisitor turnModel, IEnumerable<Common.Interfaces.IBattleCard> collection) { throw invalidOperation; }
        public T Value<T>() { throw invalidOperation; }

        public virtual IEnumerable<Common.Interfaces.IBattleCard> Value(IEnumerable<Common.Interfaces.IBattleCard> cards) { return new List<Common.Interfaces.IBattleCard>(); }

        public virtual IEnumerable<Common.Interfaces.ICell> Value(IEnumerable<Common.Interfaces.ICell> cells, IEnumerable<ICellFilter> filters, Common.Interfaces.ILocation center, Common.Essentials.Region skillRegion, Common.Essentials.RandomSeed seed) { return new List<Common.Interfaces.ICell>(); }

        public ICalcMethod GetMethodByType<T>()
        {
            if (Methods == null) { return null; }
            // Returns the first child of type T in list order, or null when there is none or the
            // list is null.
            return Methods.FirstOrDefault(m => m is T);
        }

        public override int GetHashCode() { return _hash; }
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            var other = obj as CalcMethodGroup;
            // Children are compared in order with SequenceEqual, so the same children in a
            // different order are unequal; the cached hash is not compared.
            return other != null && other.Methods.SequenceEqual(Methods);
        }

        static readonly Exception invalidOperation = new Exception("MultipleCalcMethod can't call Value() directly. use indexer to get composed ICalcMethod.");
    }
}
