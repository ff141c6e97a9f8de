/*
 * Sums up the damage and healing of one move as JSON integers. The JSON constructor restores saved
 * values key by key. The other constructor reads most totals from the visitor's damage registry,
 * heal and opponent trap and counter damage from the set record, and continuous heal from the turn
 * record, and stores the curse damage the caller passes in. Each registry value is cut to an int
 * by its own cast.
 */
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleResultRecord
    {
        [JsonProperty("d")]
        public int Damage;
        [JsonProperty("sd")]
        public int SkillDamage;
        [JsonProperty("pd")]
        public int PoisonDamage;
        [JsonProperty("h")]
        public int Heal;
        [JsonProperty("ch")]
        public int ContinuousHeal;
        [JsonProperty("td")]
        public int TrapDamage;
        [JsonProperty("cd")]
        public int CounterDamage;
        [JsonProperty("pdth")]
        public int PosonDamageToHeal;
        [JsonProperty("htpd")]
        public int HealToPoisonDamage;
        [JsonProperty("cod")]
        public int CompensationDamage;
        [JsonProperty("cud")]
        public int CurseDamage;

        [JsonConstructor]
        public BattleResultRecord(int d, int sd, int pd, int h, int ch, int td, int cd, int pdth, int htpd, int cod, int cud)
        {
            Damage = d;
            SkillDamage = sd;
            PoisonDamage = pd;
            Heal = h;
            ContinuousHeal = ch;
            TrapDamage = td;
            CounterDamage = cd;
            PosonDamageToHeal = pdth;
            HealToPoisonDamage = htpd;
            CompensationDamage = cod;
            CurseDamage = cud;
        }

        public BattleResultRecord(GameMaster gameMaster, ModelVisitor modelVisitor, BattleSetRecord setRecord, BattleTurnRecord turnRecord, int curseDamage)
        {
            Damage = (int)modelVisitor.DmgRegistry.Value(DmgType.ATK);
            PoisonDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.POISON_WITH_DRAGONSCALE);
            // Protected skill damage and drain damage are added into one total after each is cut
            // to an int, so 2.6 and 3.6 give 2 + 3 = 5, not 6.
            SkillDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION) +
                (int)modelVisitor.DmgRegistry.Value(DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE);

            // With no set record, the three totals taken from it are zero. turnRecord gets no such
            // check.
            if (setRecord != null)
            {
                Heal = setRecord.GetHealSum();
                TrapDamage = setRecord.GetOpponentTrapDamageSum();
                CounterDamage = setRecord.GetOpponentCounterDamageSum();
            }
            else
            {
                Heal = 0;
                TrapDamage = 0;
                CounterDamage = 0;
            }

            ContinuousHeal = turnRecord.GetContinuousHealSum();

            // Undead conversions are kept apart from ordinary poison and heal: poison turned into
            // heal goes here, and heal or drain heal turned into poison is summed on the next
            // line.
            PosonDamageToHeal = (int)modelVisitor.DmgRegistry.Value(DmgType.HEAL_BY_UNDEAD_POISON);
            HealToPoisonDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE) +
                (int)modelVisitor.DmgRegistry.Value(DmgType.POISON_BY_UNDEAD_DRAINS_HEAL_WITH_DRAGONSCALE);

            CompensationDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.SACRIFICE);

            CurseDamage = curseDamage;
        }
    }
}
