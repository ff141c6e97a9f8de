/*
 * Picks a random subset of skills for a skill effect. Candidates pass through a SkillFilter, are
 * narrowed to one side's region unless the target is BOTH, and optionally to skills carried by
 * on-board cards of one tribe. They are then sampled with a seed tied to the casting skill.
 * Settings come from skill JSON or from Json.NET, and SetAmount can change the sample size
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class FetchSkills : AbstractCalcMethod
    {
        [JsonProperty]
        readonly SkillFilter _skillFilter;
        [JsonProperty]
        int _amount;
        [JsonProperty]
        readonly SkillTarget _target;
        [JsonProperty]
        readonly Tribe _tribe;

        public FetchSkills(JSONNode param)
        {
            if (param == null) return;

            JSONNode paramNode = param["param"];
            JSONNode varNode = param["var"];

            // Amount priority: var.piece_long2, then param.piece_long2, then param.absl, else 1;
            // each float is truncated to int.
            _amount = (varNode["piece_long2"] != null) ? (int)varNode["piece_long2"].AsFloat : (paramNode["piece_long2"] != null) ? (int)paramNode["piece_long2"].AsFloat : (paramNode["absl"] == null) ? 1 : (int)paramNode["absl"].AsFloat;
            _target = (varNode["target"] == null) ? SkillTarget.BOTH : (SkillTarget)StringToEnum<SkillTarget>(varNode["target"]);
            _tribe = (varNode["tribe_filter"] == null) ? Tribe.ALL : (Tribe)StringToEnum<Tribe>(varNode["tribe_filter"]);
            _skillFilter = new SkillFilter(param);
        }

        [JsonConstructor]
        public FetchSkills(SkillFilter skillFilter, int amount, SkillTarget target)
        {
            _skillFilter = skillFilter;
            _amount = amount;
            _target = target;
        }

        [JsonIgnore]
        public SkillFilter SkillFilter
        {
            get { return _skillFilter; }
        }

        public void SetAmount(int value) { _amount = value; }

        public override List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills)
        {
            // SELF keeps the casting skill's region; any other target uses the inverted region,
            // though BOTH then skips the region test.
            Region targetRegion = _target == SkillTarget.SELF ? skill.Region : BattleUtils.InvertRegion(skill.Region);
            var fetchedSkills = _skillFilter.Filter(targetSkills, turnModel.FLines, turnModel.TrapComboStatusManager, turnModel.IsClockBombTraverse, turnModel.SummonInfos).Where(s => _target == SkillTarget.BOTH || s.Region == targetRegion).ToList();

            if (_tribe != Tribe.ALL)
            {
                // Only filled cells holding a card of the requested tribe count; a skill survives
                // if it matches either the primary or the secondary skill of one of those cards.
                var targetTribeCells = turnModel.Board.FilledCells.Where(cell => cell.HasCard).Where(cell => cell.Card.Tribe == _tribe).ToList();
                fetchedSkills = fetchedSkills.Where(skill2 => targetTribeCells.Any(cell => SkillUtils.IsSameSkill(skill2, cell.Card.Skill_Primary) || SkillUtils.IsSameSkill(skill2, cell.Card.Skill_Secondary))).ToList();
            }
            // The seed is taken from the casting skill's UqId and whether it is primary, so each
            // skill slot draws from its own seed.
            var seed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            var result = SkillUtils.GetRandomElements(seed.Seed, fetchedSkills, _amount);
            return result;
        }

        public SkillTarget GetTarget(){
            return _target;
        }
    }
}
