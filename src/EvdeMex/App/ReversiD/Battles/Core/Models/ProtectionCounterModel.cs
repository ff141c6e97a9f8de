using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 防御・カウンター・竜鱗
    /// The protections, counters and dragon scales in force, kept by the region of the skill that
    /// set them. A protection of a region lowers what that region takes (a coefficient: 0.7 lets
    /// 70% through), a counter of a region sends a share of what it takes back to the attacker,
    /// and a dragon scale of a region lowers the special damage it takes. A kept skill stays
    /// until it dies; one set only for the turn is removed lazily when the values are updated.
    /// An AI simulation works on its own copy, so the real lists are not touched by it.
    /// </summary>
    public class ProtectionCounterModel
    {
        [JsonProperty] private List<PCDO> _protections = new List<PCDO>();
        [JsonProperty] private List<PCDO> _counters = new List<PCDO>();
        [JsonProperty] private List<PCDO> _dragonScales = new List<PCDO>();

        private List<PCDO> _simProtections;
        private List<PCDO> _simCounters;
        private List<PCDO> _simDragonScales;

        public ProtectionCounterModel()
        {
        }

        public ProtectionCounterModel Clone()
        {
            return new ProtectionCounterModel
            {
                _protections = _protections.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList(),
                _counters = _counters.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList(),
                _dragonScales = _dragonScales.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList(),
            };
        }

        private List<PCDO> Protections(bool isSimulation)
        {
            if (!isSimulation) return _protections;
            return _simProtections ?? (_simProtections = _protections.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList());
        }

        private List<PCDO> Counters(bool isSimulation)
        {
            if (!isSimulation) return _counters;
            return _simCounters ?? (_simCounters = _counters.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList());
        }

        private List<PCDO> DragonScales(bool isSimulation)
        {
            if (!isSimulation) return _dragonScales;
            return _simDragonScales ?? (_simDragonScales = _dragonScales.Select(p => new PCDO(p.Skill, p.Value) { IsLazyRemoving = p.IsLazyRemoving }).ToList());
        }

        /// <summary>
        /// A simulation starts again from the real lists.
        /// </summary>
        public void ResetSimulation()
        {
            _simProtections = null;
            _simCounters = null;
            _simDragonScales = null;
        }

        private static float SkillValue(ISkill skill, float fallback)
        {
            try
            {
                return skill.Method == null ? fallback : skill.Method.Value((ModelVisitor)null);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private static bool IsAlive(PCDO pc)
        {
            return pc.Skill != null && !pc.Skill.IsDead && !pc.Skill.IsPrevented;
        }

        private static void AddOrReplace(List<PCDO> list, ISkill skill, float value)
        {
            var existing = list.FirstOrDefault(pc => pc.Skill == skill);
            if (existing != null)
            {
                existing.Value = value;
            }
            else
            {
                list.Add(new PCDO(skill, value));
            }
        }

        public void AddProtectionToOpponent(ISkill skill, bool isSimulation)
        {
            AddOrReplace(Protections(isSimulation), skill, STMath.Clamp(SkillValue(skill, 1f), 0f, 1f));
        }

        public void AddCounterDMGToSelf(ISkill skill, float counterValue, bool isSimulation)
        {
            AddOrReplace(Counters(isSimulation), skill, STMath.Max(0f, counterValue));
        }

        public void AddDragonScale(ISkill skill, bool isSimulation)
        {
            AddOrReplace(DragonScales(isSimulation), skill, STMath.Clamp(SkillValue(skill, 1f), 0f, 1f));
        }

        private float Product(IEnumerable<PCDO> list)
        {
            var v = 1f;
            foreach (var pc in list)
            {
                v *= pc.Value;
            }
            return v;
        }

        private IEnumerable<PCDO> Of(List<PCDO> list, Region region, ProtectionType type)
        {
            return list.Where(pc => IsAlive(pc) && pc.Skill.Region == region &&
                                    (type == ProtectionType.UNKNOWN || (SkillUtils.GetProtectionType(pc.Skill.SkillDef) & type) != 0));
        }

        /// <summary>
        /// 通常攻撃に対する防御係数（region 側が受ける攻撃）
        /// </summary>
        public float GetTotalPhysicalProtectionValue(Region region, bool isSimulation)
        {
            return Product(Of(Protections(isSimulation), region, ProtectionType.ATK));
        }

        public float GetTotalSkillProtectionValue(Region region, bool isSimulation)
        {
            return Product(Of(Protections(isSimulation), region, ProtectionType.SKILL));
        }

        /// <summary>
        /// region 側の攻撃に対して相手のカウンターが返す割合
        /// </summary>
        public float GetTotalPhysicalCounterValue(Region region, bool isSimulation)
        {
            return Of(Counters(isSimulation), BattleUtils.InvertRegion(region), ProtectionType.ATK).Sum(pc => pc.Value);
        }

        public float GetTotalSkillCounterValue(Region region, bool isSimulation)
        {
            return Of(Counters(isSimulation), BattleUtils.InvertRegion(region), ProtectionType.SKILL).Sum(pc => pc.Value);
        }

        public float GetTotalDragonScaleValue(Region region, bool isSimulation)
        {
            return Product(Of(DragonScales(isSimulation), region, ProtectionType.UNKNOWN));
        }

        public List<PCDO> GetDragonScaleSkills(Region region)
        {
            return Of(_dragonScales, region, ProtectionType.UNKNOWN).ToList();
        }

        public float GetProtectionOrCounterValue(ISkill skill)
        {
            var pc = _protections.Concat(_counters).Concat(_dragonScales).FirstOrDefault(p => p.Skill == skill);
            return pc == null ? 0f : pc.Value;
        }

        public bool HasActiveCounter(ISkill skill)
        {
            return _counters.Any(pc => pc.Skill == skill && IsAlive(pc) && pc.Value > 0);
        }

        /// <summary>
        /// The skill is dropped the next time the values are updated.
        /// </summary>
        public void RegistAsLazyRemoving(ISkill skill, bool isSimulation)
        {
            foreach (var pc in Protections(isSimulation).Concat(Counters(isSimulation)).Concat(DragonScales(isSimulation)))
            {
                if (pc.Skill == skill)
                {
                    pc.IsLazyRemoving = true;
                }
            }
        }

        /// <summary>
        /// Drops the dead skills and those set only for the turn that has gone.
        /// </summary>
        public void UpdateProtectionCounterValue(bool isSimulation)
        {
            Protections(isSimulation).RemoveAll(pc => !IsAlive(pc) || (pc.IsLazyRemoving && !pc.Skill.IsKeep));
            Counters(isSimulation).RemoveAll(pc => !IsAlive(pc) || (pc.IsLazyRemoving && !pc.Skill.IsKeep));
            DragonScales(isSimulation).RemoveAll(pc => !IsAlive(pc) || (pc.IsLazyRemoving && !pc.Skill.IsKeep));
            Protections(isSimulation).ForEach(pc => pc.IsLazyRemoving = false);
            Counters(isSimulation).ForEach(pc => pc.IsLazyRemoving = false);
            DragonScales(isSimulation).ForEach(pc => pc.IsLazyRemoving = false);
        }

        /// <summary>
        /// The counters of region do not fire this turn (its side has fallen).
        /// </summary>
        public void ResetPhysicalCounter(Region region, bool isSimulation)
        {
            Counters(isSimulation).RemoveAll(pc => pc.Skill != null && pc.Skill.Region == region &&
                                                   (SkillUtils.GetProtectionType(pc.Skill.SkillDef) & ProtectionType.ATK) != 0);
        }

        public void ResetSkillCounter(Region region, bool isSimulation)
        {
            Counters(isSimulation).RemoveAll(pc => pc.Skill != null && pc.Skill.Region == region &&
                                                   (SkillUtils.GetProtectionType(pc.Skill.SkillDef) & ProtectionType.SKILL) != 0);
        }
    }
}
