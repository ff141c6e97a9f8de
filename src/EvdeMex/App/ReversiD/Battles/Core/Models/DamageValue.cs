/*
 * Declares how a damage entry combines (AggregateType) and the IDamageValue contract: a typed
 * decimal entry with a target and a Next entry, set either directly through SetValue or through a
 * Func<decimal> passed to SetAggregate.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public enum AggregateType
    {
        UNKNOWN,
        PLUS,
        MINUS,
        COEFFICIENT,
        VALUE,
        AGGREGATE_PLUS,
        AGGREGATE_MINUS,
    }

    public interface IDamageValue
    {
        DmgType Type { get; }
        IDamageValue Next { get; }
        SkillTarget Target { get; }
        AggregateType Effect { get; }
        bool IsAggregate { get; }

        void ClearValue();
        string Dump();
        decimal GetValue();
        void SetAggregate(Func<decimal> aggregate);
        void SetValue(decimal value);
    }
}
