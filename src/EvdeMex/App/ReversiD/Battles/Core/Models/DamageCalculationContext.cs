using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// How far into a turn an HP is computed. A turn hurts in this order: the costs and the cells,
    /// the normal attack, the physical counter, the skill damage and the skill counter, drain,
    /// then heals and poison. Each context lets through the entries up to its step.
    /// </summary>
    public static class DamageCalculationContext
    {
        private class StepContext : IDamageCalculationContext
        {
            private readonly HashSet<DmgType> _types;

            public StepContext(IEnumerable<DmgType> types)
            {
                _types = new HashSet<DmgType>(types);
            }

            public bool ShouldBeCalc(IDamageValue dmg)
            {
                return dmg != null && _types.Contains(dmg.Type);
            }
        }

        private static readonly DmgType[] Step_BeforePhysicalCounter =
        {
            DmgType.SACRIFICE,
            DmgType.CURSE_WITH_DRAGON_SCALE,
            DmgType.CELL_DMG,
            DmgType.CELL_HEAL,
            DmgType.CELL_POISON_BY_UNDEAD_HEAL_WITH_DRAGON_SCALE,
            DmgType.ATK,
            DmgType.HEAL_BY_PREDATOR,
            DmgType.POISON_BY_UNDEAD_PREDATORS_HEAL_WITH_DRAGONSCALE,
        };

        private static readonly DmgType[] Step_PhysicalCounter = { DmgType.COUNTER_ATK };

        private static readonly DmgType[] Step_SkillCounter = { DmgType.SKILL_DMG_WITH_PROTECTION, DmgType.COUNTER_SKILL };

        private static readonly DmgType[] Step_Drain =
        {
            DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE,
            DmgType.HEAL_BY_DRAIN_WITH_DRAGONSCALE,
            DmgType.POISON_BY_UNDEAD_DRAINS_HEAL_WITH_DRAGONSCALE,
        };

        private static readonly DmgType[] Step_Rest =
        {
            DmgType.HEAL,
            DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE,
            DmgType.POISON_WITH_DRAGONSCALE,
            DmgType.HEAL_BY_UNDEAD_POISON,
        };

        /// <summary>
        /// Every entry that changes an HP, in the order of the turn.
        /// </summary>
        public static readonly DmgType[] Order = Step_BeforePhysicalCounter
            .Concat(Step_PhysicalCounter).Concat(Step_SkillCounter).Concat(Step_Drain).Concat(Step_Rest).ToArray();

        public static readonly IDamageCalculationContext BEFORE_PHYSICAL_COUNTER = new StepContext(Step_BeforePhysicalCounter);

        public static readonly IDamageCalculationContext AFTER_PHYSICAL_COUNTER = new StepContext(Step_BeforePhysicalCounter.Concat(Step_PhysicalCounter));

        public static readonly IDamageCalculationContext AFTER_SKILL_COUNTER = new StepContext(Step_BeforePhysicalCounter.Concat(Step_PhysicalCounter).Concat(Step_SkillCounter));

        public static readonly IDamageCalculationContext AFTER_DRAIN = new StepContext(Step_BeforePhysicalCounter.Concat(Step_PhysicalCounter).Concat(Step_SkillCounter).Concat(Step_Drain));

        public static readonly IDamageCalculationContext CALUCULATE_ALL = new StepContext(Order);

        /// <summary>
        /// A clock bomb turn has no normal attack, so its steps are the same without ATK.
        /// </summary>
        public static readonly IDamageCalculationContext AFTER_PHYSICAL_COUNTER_IN_CLOCKBOMB_TRAVERSE = new StepContext(Step_BeforePhysicalCounter.Concat(Step_PhysicalCounter).Where(t => t != DmgType.ATK));

        public static readonly IDamageCalculationContext AFTER_SKILL_COUNTER_IN_CLOCKBOMB_TRAVERSE = new StepContext(Step_BeforePhysicalCounter.Concat(Step_PhysicalCounter).Concat(Step_SkillCounter).Where(t => t != DmgType.ATK));
    }
}
