using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// One registered amount of a traversal: its kind, whom it hits (SELF is the side taking the
    /// turn, ENEMY the other) and how it is combined (a coefficient multiplies, a plus or minus
    /// adds). An aggregate entry computes its value from the others when it is read.
    /// </summary>
    public class DamageRegistryValue : IDamageValue
    {
        private decimal _value;
        private Func<decimal> _aggregate;

        public DamageRegistryValue(DmgType type, SkillTarget target, AggregateType effect, decimal initial)
        {
            Type = type;
            Target = target;
            Effect = effect;
            Initial = initial;
            _value = initial;
        }

        public DmgType Type { get; private set; }
        public IDamageValue Next { get; set; }
        public SkillTarget Target { get; private set; }
        public AggregateType Effect { get; private set; }
        public bool IsAggregate { get { return _aggregate != null; } }
        public decimal Initial { get; private set; }
        public bool IsFreezed { get; set; }

        public void ClearValue()
        {
            _value = Initial;
        }

        public string Dump()
        {
            return string.Format("{0}({1},{2})={3}", Type, Target, Effect, GetValue());
        }

        public decimal GetValue()
        {
            return _aggregate != null ? _aggregate() : _value;
        }

        public void SetAggregate(Func<decimal> aggregate)
        {
            _aggregate = aggregate;
        }

        public void SetValue(decimal value)
        {
            _value = value;
        }
    }

    /// <summary>
    /// ダメージレジストリ
    /// Everything a traversal does to the HP of both sides is registered here by kind. Plain kinds
    /// add up, coefficients (bonuses, protections, dragon scales) multiply and start at 1, and the
    /// kinds named *_WITH_PROTECTION / *_WITH_DRAGONSCALE are computed from their base kind and the
    /// coefficients when read. A frozen kind keeps its value until it is unfrozen.
    /// CalculateHP then takes the HP at the start of the turn and applies, in the order of the
    /// turn (before the physical counter, after it, after the skill counter, after drain, all),
    /// the entries the context lets through.
    /// </summary>
    public class DamageRegistry
    {
        private readonly Dictionary<DmgType, DamageRegistryValue> _values = new Dictionary<DmgType, DamageRegistryValue>();
        private readonly IDeck _deckSelf;
        private readonly IDeck _deckOpponent;

        // SELF: the side taking the turn; ENEMY: the other side. PLUS heals, MINUS damages.
        private static readonly DmgType[] Coefficients =
        {
            DmgType.PROTECTION_SKILL_WHOLE, DmgType.DRAGON_SCALE_SELF, DmgType.DRAGON_SCALE_ENEMY,
            DmgType.BUFF_DEBUFF, DmgType.CELL_BUFF, DmgType.BUFF_BONUS, DmgType.FLIP_BONUS,
            DmgType.PROTECTION_ATK,
        };

        private static readonly Dictionary<DmgType, SkillTarget> Targets = new Dictionary<DmgType, SkillTarget>
        {
            { DmgType.CURSE_WITH_DRAGON_SCALE, SkillTarget.SELF },
            { DmgType.CELL_DMG, SkillTarget.SELF },
            { DmgType.CELL_HEAL, SkillTarget.SELF },
            { DmgType.CELL_POISON_BY_UNDEAD_HEAL_WITH_DRAGON_SCALE, SkillTarget.SELF },
            { DmgType.SACRIFICE, SkillTarget.SELF },
            { DmgType.ATK, SkillTarget.ENEMY },
            { DmgType.HEAL_BY_PREDATOR, SkillTarget.SELF },
            { DmgType.POISON_BY_UNDEAD_PREDATORS_HEAL_WITH_DRAGONSCALE, SkillTarget.SELF },
            { DmgType.COUNTER_ATK, SkillTarget.SELF },
            { DmgType.SKILL_DMG_WITH_PROTECTION, SkillTarget.ENEMY },
            { DmgType.COUNTER_SKILL, SkillTarget.SELF },
            { DmgType.HEAL_BY_DRAIN_WITH_DRAGONSCALE, SkillTarget.SELF },
            { DmgType.POISON_BY_UNDEAD_DRAINS_HEAL_WITH_DRAGONSCALE, SkillTarget.SELF },
            { DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE, SkillTarget.ENEMY },
            { DmgType.HEAL, SkillTarget.SELF },
            { DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE, SkillTarget.SELF },
            { DmgType.POISON_WITH_DRAGONSCALE, SkillTarget.ENEMY },
            { DmgType.HEAL_BY_UNDEAD_POISON, SkillTarget.ENEMY },
        };

        private static readonly HashSet<DmgType> Heals = new HashSet<DmgType>
        {
            DmgType.CELL_HEAL, DmgType.HEAL_BY_PREDATOR, DmgType.HEAL_BY_DRAIN_WITH_DRAGONSCALE,
            DmgType.HEAL, DmgType.HEAL_BY_UNDEAD_POISON,
        };

        public DamageRegistry(IDeck deck_self, IDeck deck_opponent)
        {
            _deckSelf = deck_self;
            _deckOpponent = deck_opponent;

            foreach (DmgType type in Enum.GetValues(typeof(DmgType)))
            {
                var isCoefficient = Coefficients.Contains(type);
                SkillTarget target;
                if (!Targets.TryGetValue(type, out target))
                {
                    target = SkillTarget.UNKNOWN;
                }
                var effect = isCoefficient ? AggregateType.COEFFICIENT :
                    target == SkillTarget.UNKNOWN ? AggregateType.VALUE :
                    Heals.Contains(type) ? AggregateType.PLUS : AggregateType.MINUS;
                _values[type] = new DamageRegistryValue(type, target, effect, isCoefficient ? 1m : 0m);
            }
            // COUNTER_ATK_COEFFICIENT and COUNTER_SKILL_COEFFICIENT are shares of the damage sent
            // back, so they start at 0 like plain values.

            // 防御・竜鱗込みの値は基本値から算出する
            Aggregate(DmgType.SKILL_DMG_WITH_PROTECTION, () => Round(Raw(DmgType.SKILL_DMG) * Raw(DmgType.PROTECTION_SKILL_WHOLE) * Raw(DmgType.DRAGON_SCALE_ENEMY)));
            Aggregate(DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE, () => Round(Raw(DmgType.DMG_BY_DRAIN) * Raw(DmgType.DRAGON_SCALE_ENEMY)));
            Aggregate(DmgType.POISON_WITH_DRAGONSCALE, () => Round(Raw(DmgType.POISON) * Raw(DmgType.DRAGON_SCALE_ENEMY)));
            Aggregate(DmgType.HEAL_BY_DRAIN_WITH_DRAGONSCALE, () => Raw(DmgType.HEAL_BY_DRAIN));
            Aggregate(DmgType.CURSE_WITH_DRAGON_SCALE, () => Round(Raw(DmgType.CURSE) * Raw(DmgType.DRAGON_SCALE_SELF)));
            Aggregate(DmgType.CELL_POISON_BY_UNDEAD_HEAL_WITH_DRAGON_SCALE, () => Round(Raw(DmgType.CELL_POISON_BY_UNDEAD_HEAL) * Raw(DmgType.DRAGON_SCALE_SELF)));
            Aggregate(DmgType.POISON_BY_UNDEAD_PREDATORS_HEAL_WITH_DRAGONSCALE, () => Round(Raw(DmgType.POISON_BY_UNDEAD_PREDATORS_HEAL) * Raw(DmgType.DRAGON_SCALE_SELF)));
            Aggregate(DmgType.POISON_BY_UNDEAD_DRAINS_HEAL_WITH_DRAGONSCALE, () => Round(Raw(DmgType.POISON_BY_UNDEAD_DRAINS_HEAL) * Raw(DmgType.DRAGON_SCALE_SELF)));
            Aggregate(DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE, () => Round(Raw(DmgType.POISON_BY_UNDEAD_HEAL) * Raw(DmgType.DRAGON_SCALE_SELF)));
            // 通常攻撃の反撃はカウンター係数の分だけ攻撃側に返る
            Aggregate(DmgType.COUNTER_ATK, () => Round(Raw(DmgType.ATK) * Raw(DmgType.COUNTER_ATK_COEFFICIENT)));
            Aggregate(DmgType.COUNTER_SKILL, () => Round(Value(DmgType.SKILL_DMG_WITH_PROTECTION) * Raw(DmgType.COUNTER_SKILL_COEFFICIENT)));
            Aggregate(DmgType.COUNTER_TOTAL, () => Value(DmgType.COUNTER_ATK) + Value(DmgType.COUNTER_SKILL));
            // 最大HP
            Aggregate(DmgType.SELF_INITIAL_TOTAL_HP, () => _deckSelf == null ? 0m : _deckSelf.TotalHP);
            Aggregate(DmgType.ENEMY_INITIAL_TOTAL_HP, () => _deckOpponent == null ? 0m : _deckOpponent.TotalHP);
            Aggregate(DmgType.SELF_INCLEASED_TOTAL_HP, () => Value(DmgType.SELF_INITIAL_TOTAL_HP) + Raw(DmgType.SELF_ADDITIONAL_TOTAL_HP));
            Aggregate(DmgType.ENEMY_INCLEASED_TOTAL_HP, () => Value(DmgType.ENEMY_INITIAL_TOTAL_HP) + Raw(DmgType.ENEMY_ADDITIONAL_TOTAL_HP));
        }

        private void Aggregate(DmgType type, Func<decimal> func)
        {
            _values[type].SetAggregate(func);
        }

        private static decimal Round(decimal v)
        {
            return Math.Round(v, MidpointRounding.AwayFromZero);
        }

        private decimal Raw(DmgType type)
        {
            return _values[type].GetValue();
        }

        /// <summary>
        /// Adds (or, for a coefficient, multiplies in) a value. A frozen kind is left as it is.
        /// </summary>
        public void Register(DmgType type, decimal value)
        {
            var v = _values[type];
            if (v.IsFreezed || v.IsAggregate)
            {
                return;
            }
            v.SetValue(v.Effect == AggregateType.COEFFICIENT ? v.GetValue() * value : v.GetValue() + value);
        }

        public void Reset(DmgType type)
        {
            var v = _values[type];
            if (v.IsFreezed)
            {
                return;
            }
            v.ClearValue();
        }

        public void ResetAndRegister(DmgType type, decimal value)
        {
            var v = _values[type];
            if (v.IsFreezed || v.IsAggregate)
            {
                return;
            }
            v.SetValue(value);
        }

        public decimal Value(DmgType type)
        {
            return _values[type].GetValue();
        }

        public void Freeze(DmgType type)
        {
            _values[type].IsFreezed = true;
        }

        public void UnFreeze(DmgType type)
        {
            _values[type].IsFreezed = false;
        }

        public bool IsFreezed(DmgType type)
        {
            return _values[type].IsFreezed;
        }

        /// <summary>
        /// The entries that change the HP of a side, in the order of the turn.
        /// </summary>
        public IEnumerable<IDamageValue> Entries
        {
            get
            {
                return DamageCalculationContext.Order.Select(t => (IDamageValue)_values[t]);
            }
        }

        /// <summary>
        /// The HP of target after the entries the context lets through, between 0 and its (maybe
        /// expanded) max HP.
        /// </summary>
        public decimal Calculate(decimal baseHP, SkillTarget target, IDamageCalculationContext context)
        {
            var hp = baseHP;
            var maxHP = target == SkillTarget.SELF ? Value(DmgType.SELF_INCLEASED_TOTAL_HP) : Value(DmgType.ENEMY_INCLEASED_TOTAL_HP);
            foreach (var v in Entries)
            {
                if (v.Target != target || !context.ShouldBeCalc(v))
                {
                    continue;
                }
                hp += v.Effect == AggregateType.PLUS ? v.GetValue() : -v.GetValue();
                if (maxHP > 0 && hp > maxHP)
                {
                    hp = maxHP;
                }
            }
            return hp < 0 ? 0 : hp;
        }

        public string DumpCalculate(int baseHP, SkillTarget target, IDamageCalculationContext context)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} base:{1}", target, baseHP);
            foreach (var v in Entries)
            {
                if (v.Target != target || !context.ShouldBeCalc(v))
                {
                    continue;
                }
                sb.Append(" ").Append(v.Dump());
            }
            sb.AppendFormat(" => {0}", Calculate(baseHP, target, context));
            return sb.ToString();
        }
    }
}
