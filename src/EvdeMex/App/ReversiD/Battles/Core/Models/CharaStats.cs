/*
 * Holds one card's running totals for a battle: turns, elapsed time, primary-skill and combo
 * damage with hit counts, combo-trigger damage and the last cell placed on. BattleKPI's methods
 * validate the card's UqId and then call the internal mutators, which accumulate values except for
 * elapsed time and placed cell, which they overwrite. Clone lets BattleKPI snapshot the stats per
 * wave.
 */
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary> 数値を表示するのに適したKPIクラス </summary>
    public class CharaStats
    {
        /// <summary>
        /// ComboTriggerDamage is private but serialised through JsonProperty, and the
        /// JsonConstructor sets it again on load.
        /// </summary>
        [JsonProperty]
        private float ComboTriggerDamage;

        public CharaStats(IBattleCard card)
        {
            Chara = card;
        }

        [JsonConstructor]
        internal CharaStats(IBattleCard chara, int turnCount, int comboTriggerCount, int elapsedTime, float physicDamage,
            float skillDamage, int skillTimes, float comboDamage, int comboTimes, float comboTriggerDamage,
            ICell placedCell)
        {
            Chara = chara;
            TurnCount = turnCount;
            ComboTriggerCount = comboTriggerCount;
            ElapsedTime = elapsedTime;
            PhysicDamage = physicDamage;
            SkillDamage = skillDamage;
            SkillTimes = skillTimes;
            ComboDamage = comboDamage;
            ComboTimes = comboTimes;
            ComboTriggerDamage = comboTriggerDamage;
            PlacedCell = placedCell;
        }

        public IBattleCard Chara { get; private set; }

        public int TurnCount { get; private set; }

        public int ComboTriggerCount { get; private set; }

        public int ElapsedTime { get; private set; }

        public float PhysicDamage { get; private set; }

        public float SkillDamage { get; private set; }

        public float ComboDamage { get; private set; }

        public int SkillTimes { get; private set; }

        public int ComboTimes { get; private set; }

        public ICell PlacedCell { get; private set; }

        /// <summary>
        /// Adds physical, primary-skill and combo-trigger damage. ComboDamage is left out, so
        /// damage from a non-primary skill counts here only toward the card that triggered it.
        /// </summary>
        [JsonIgnore]
        public float TotalDamage => PhysicDamage + SkillDamage + ComboTriggerDamage;

        /// <summary>
        /// Returns an empty string for a null card, such as the placeholders from a deckless
        /// BattleKPI.
        /// </summary>
        public override string ToString()
        {
            return Chara == null ? string.Empty : $"{Chara.Id} ({Chara.UqId}) p:{PhysicDamage} s:{SkillDamage} c:{ComboDamage}";
        }

        internal string DebugDump()
        {
            // Reads both skills through Chara, so Skill_Primary and Skill_Secondary must be
            // non-null whenever Chara is set.
            return Chara == null ? string.Empty : $"{Chara.Id} [{Chara.UqId}] {Chara.Name_JP}\n    {SkillTimes} [{SkillDamage}] skill {Chara.Skill_Primary.Id} [{Chara.Skill_Primary.Name}]\n    {ComboTimes} [{ComboDamage}] combo {Chara.Skill_Secondary.Id} [{Chara.Skill_Secondary.Name}]";
        }

        internal void SetElapsedTime(int time, int turn)
        {
            ElapsedTime = time;
            TurnCount = turn;
        }

        internal void AddPhysicsDamage(float damage)
        {
            PhysicDamage += damage;
        }

        internal void AddSkillDamage(ISkill skill, float damage)
        {
            // A primary skill adds to SkillDamage and SkillTimes. Any other skill adds to
            // ComboDamage and ComboTimes, so for example two combo hits of 40 give 80 and 2.
            if (skill.IsPrimary)
            {
                SkillDamage += damage;
                ++SkillTimes;
            }
            else
            {
                ComboDamage += damage;
                ++ComboTimes;
            }
        }

        internal void AddComboTriggerDamage(float comboTriggerDamage)
        {
            ComboTriggerDamage += comboTriggerDamage;
            // Counts each call, including hits with zero damage.
            ++ComboTriggerCount;
        }

        internal void AddCellTypePiecePlaced(ICell cell)
        {
            // Only the last cell is kept.
            PlacedCell = cell;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same Chara and PlacedCell objects as
        /// the original.
        /// </summary>
        internal CharaStats Clone()
        {
            // Counts and damages are values, so the copy keeps them apart from this one.
            return (CharaStats)MemberwiseClone();
        }
    }
}
