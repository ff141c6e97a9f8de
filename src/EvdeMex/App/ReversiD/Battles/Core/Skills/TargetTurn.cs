/*
 * Condition that decides whose turn counts: both sides, the skill's own side or the opposing side.
 * The choice is read from "turn_cond" and defaults to BOTH. It does not check prevention.
 * GetTargetRegion turns the same choice into a region relative to the skill's side.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class TargetTurn : DefaultCondition {
        [JsonProperty]
        private SkillTarget _target;

        public TargetTurn(JSONNode param) {
            _target = SkillParamParser.Parse<SkillTarget>("turn_cond", param, SkillTarget.BOTH);
        }

        [JsonConstructor]
        public TargetTurn(SkillTarget target) {
            _target = target;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            // For example, a WHITE skill during BLACK's turn passes for BOTH or ENEMY but not for
            // SELF.
            return _target == SkillTarget.BOTH ||
                  (_target == SkillTarget.SELF && skill.Region == mVisitor.TurnRegion) ||
                  (_target == SkillTarget.ENEMY && skill.Region == InvertRegion(mVisitor.TurnRegion));
        }

        /// <summary>
        /// For example, ENEMY with a BLACK skill gives WHITE. Any target value other than the three
        /// listed gives UNKNOWN.
        /// </summary>
        public Region GetTargetRegion(Region skillRegion) {
            return _target == SkillTarget.SELF ? skillRegion :
                   _target == SkillTarget.ENEMY? BattleUtils.InvertRegion(skillRegion) :
                   _target == SkillTarget.BOTH ? Region.BOTH :
                  Region.UNKNOWN;
        }
    }
}
