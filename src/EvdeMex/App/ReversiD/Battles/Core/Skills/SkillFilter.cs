/*
 * Holds a set of criteria read from a skill's JSON "var" and "const" sections and uses them to
 * pick matching skills from a list. Filter drops duplicates with SkillUtils.SkillComparer and
 * keeps each skill for which Match returns true. Match combines checks on liveness, location,
 * combo, trap, aura, skill type, flip and clock bomb into one result. The fields are serialized
 * with Newtonsoft.Json and restored through the second constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class SkillFilter
    {
        /// <summary>
        /// Skill type to match; SkillType.UNKNOWN means any type is accepted.
        /// </summary>
        [JsonProperty]
        private readonly SkillType _skill;
        /// <summary>
        /// Three-way setting: the combo requirement may be ignored, required or forbidden. _isAura
        /// follows the same pattern for auras.
        /// </summary>
        [JsonProperty]
        private readonly ComboFilter _isCombo;
        [JsonProperty]
        private readonly AuraFilter _isAura;
        [JsonProperty]
        private readonly bool _isTrap;
        /// <summary>
        /// When set, Match accepts only skills whose definition is a ClockBombWatcherDef. It is
        /// read from the const section, not var.
        /// </summary>
        [JsonProperty]
        private readonly bool _IsClockBombWatcher;

        public SkillFilter(SimpleJSON.JSONNode param)
        {
            // A null node leaves every field at its type default.
            if (param == null)
                return;

            var va = param["var"];
            // A missing "skill" key means no type restriction (UNKNOWN).
            _skill = (va["skill"] != null ) ? CommonDefinition.EffectStrToSkillType( va["skill"].Value ) : SkillType.UNKNOWN;
            // Absent key gives IgnoreCombo, true gives RequiredCombo and false gives NeverCombo.
            // For example, {"is_combo": false} keeps only primary skills.
            _isCombo = (va["is_combo"] == null) 
                ? ComboFilter.IgnoreCombo
                : (va["is_combo"].AsBool ? ComboFilter.RequiredCombo : ComboFilter.NeverCombo);
            _isAura = (va["is_aura"] == null)
                ? AuraFilter.IgnoreAura
                : (va["is_aura"].AsBool ? AuraFilter.RequiredAura : AuraFilter.NeverAura);
            _isTrap = (va["is_trap"] != null) ? va["is_trap"].AsBool : false;
            // Both const and its is_clockbomb entry must exist; otherwise the flag is false.
            _IsClockBombWatcher = (param["const"] != null && param["const"]["is_clockbomb"] != null) ? param["const"]["is_clockbomb"].AsBool : false;
        }

        /// <summary>
        /// Restores the serialized values as given, with no defaulting.
        /// </summary>
        [JsonConstructor]
        public SkillFilter(SkillType skill, ComboFilter isCombo, AuraFilter isAura, bool isTrap, bool IsClockBombWatcher)
        {
            _skill = skill;
            _isCombo = isCombo;
            _isAura = isAura;
            _isTrap = isTrap;
            _IsClockBombWatcher = IsClockBombWatcher;
        }

        [JsonIgnore]
        public bool IsCombo
        {
            get { return _isCombo == ComboFilter.RequiredCombo; }
        }

        /// <summary>
        /// True for both IgnoreCombo and NeverCombo, so a filter reports exactly one of IsCombo and
        /// IsSkill.
        /// </summary>
        [JsonIgnore]
        public bool IsSkill
        {
            get { return _isCombo != ComboFilter.RequiredCombo; }
        }

        [JsonIgnore]
        public bool IsPoison {
            get { return _skill == SkillType.POISON; }
        }

        [JsonIgnore]
        public bool IsTrap {
            get { return _isTrap; }
        }

        [JsonIgnore]
        public bool IsHeal
        {
            get { return _skill == SkillType.HEAL; }
        }

        [JsonIgnore]
        public SkillType TargetSkillType
        {
            get { return _skill; }
        }

        /// <summary>
        /// The Distinct/Where chain is deferred and runs only when enumerated. Changes to
        /// targetSkills, the flip lines, tcsm or summonInfos made before enumeration affect the
        /// result. Duplicates are removed before matching, and the first occurrence is kept.
        /// </summary>
        public IEnumerable<ISkill> Filter(List<ISkill> targetSkills, IFlipLines flipLineList, TrapComboStatusManager tcsm, bool isClockBombTraverse, List<SummonInfo> summonInfos = null)
        {
            return targetSkills
                .Distinct(SkillUtils.SkillComparer)
                .Where((ISkill s) => Match(s, flipLineList, tcsm, isClockBombTraverse, summonInfos))
                ;
        }

        /// <summary>
        /// Every check is computed before they are combined, so all helper calls run for each skill
        /// even when an earlier condition already fails.
        /// </summary>
        public bool Match(ISkill targetSkill, IFlipLines flipLineList, TrapComboStatusManager tcsm, bool isClockBombTraverse, List<SummonInfo> summonInfos)
        {
            bool validDead = !targetSkill.IsDead && !targetSkill.IsPrevented;
            // An aura skill counts as placed even without a location.
            bool validLocation = targetSkill.IsAura || targetSkill.HasLocation;
            bool validCombo = MatchAsCombo(targetSkill, tcsm);
            bool validTrap = _isTrap == targetSkill.IsTrap;
            bool validClockBombWather = _IsClockBombWatcher && (targetSkill.SkillDef is ClockBombWatcherDef);
            bool validAura = MatchAsAura(targetSkill);
            bool validSkillType = _skill == SkillType.UNKNOWN || targetSkill.Type == _skill;
            bool validFlip = ValidateAboutFlip(targetSkill, flipLineList, summonInfos);
            bool validAsClockWatcher = ValidateAsClockWatcher(targetSkill);
            bool validClockBombTraverse = isClockBombTraverse == SkillUtils.IsClockBombSkill(targetSkill);

            // A clock-bomb watcher filter uses only the ClockBombWatcherDef check in place of the
            // last two. Other filters reject any LifeTimeWatcherDef or ClockBombWatcherDef skill.
            // They also require the skill's clock-bomb status to equal isClockBombTraverse, so a
            // false flag excludes clock-bomb skills.
            bool result = validDead
                       && validLocation
                       && validCombo
                       && validTrap
                       && validAura
                       && validSkillType
                       && validFlip
                       && ((_IsClockBombWatcher) ? validClockBombWather : (validAsClockWatcher && validClockBombTraverse));
            return result;
        }

        private bool MatchAsAura(ISkill targetSkill)
        {
            return _isAura == AuraFilter.IgnoreAura
                || _isAura == AuraFilter.RequiredAura && targetSkill.IsAura
                || _isAura == AuraFilter.NeverAura && !targetSkill.IsAura;
        }

        /// <summary>
        /// RequiredCombo accepts only non-primary skills whose combo tcsm reports as active, and
        /// NeverCombo accepts only primary skills. tcsm is consulted only in the RequiredCombo
        /// case.
        /// </summary>
        private bool MatchAsCombo(ISkill targetSkill, TrapComboStatusManager tcsm)
        {
            return _isCombo == ComboFilter.IgnoreCombo
                || _isCombo == ComboFilter.RequiredCombo && !targetSkill.IsPrimary && tcsm.IsComboActive(targetSkill)
                || _isCombo == ComboFilter.NeverCombo && targetSkill.IsPrimary;
        }

        /// <summary>
        /// Compares the UqId of each summon's created primary skill with the target's. A null list
        /// means nothing was summoned.
        /// </summary>
        private bool IsSummonedAtCurrentTurn(ISkill targetSkill, List<SummonInfo> summonInfos)
        {
            return summonInfos != null
                && summonInfos
                    .Any((SummonInfo info) => info.CreatedSkill_Primary != null && info.CreatedSkill_Primary.UqId == targetSkill.UqId);
        }

        /// <summary>
        /// Otherwise, a skill passes only if its location differs from every flipped cell's
        /// location.
        /// </summary>
        private bool ValidateAboutFlip(ISkill targetSkill, IFlipLines flipLineList, List<SummonInfo> summonInfos)
        {
            //罠フィルターの場合は、Flip無視
            //タイミングによりDestructFlipが間に合っていないため
            //特定ターンで配置したスキル（ChargeSkill等）は、Flip無視
            return _isTrap
                || IsSummonedAtCurrentTurn(targetSkill, summonInfos)
                || flipLineList == null
                || !flipLineList.Flips.Any((ICell flip) => flip.Location.Equals(targetSkill.Location));
        }

        private bool ValidateAsClockWatcher(ISkill targetSkill)
        {
            return !(targetSkill.SkillDef is LifeTimeWatcherDef) 
                && !(targetSkill.SkillDef is ClockBombWatcherDef);
        }
    }

}
