/*
 * Two skill conditions. Each CanInvoke decides whether a skill may fire now, using the skill's
 * side and location, the acting side from the turn model, and either the visitor's flipped cells
 * or the state machine's skills.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 自身反転
    /// The skill fires when its own piece is flipped by the other side in this turn.
    /// </summary>
    public class FlippedSelf : DefaultCondition
    {
        public FlippedSelf() { }

        /// <summary>
        /// The parameter is ignored; this condition takes no options.
        /// </summary>
        public FlippedSelf(SimpleJSON.JSONNode param) { }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Without a location there is no piece to flip. A prevented skill or a missing visitor
            // never fires either.
            if (skill == null || !skill.HasLocation || skill.IsPrevented || visitor == null)
            {
                return false;
            }
            // On its own side's turn the piece cannot be flipped by the other side, so the
            // condition fails.
            if (skill.Region == mVisitor.TurnRegion)
            {
                return false;
            }
            return visitor.Flipped.Any(cell => cell.Location.Equals(skill.Location));
        }
    }

    /// <summary>
    /// 盤上スキル所持
    /// The skill fires when skills matching its filter are alive for its target (SELF: its own
    /// side, ENEMY: the other, BOTH).
    /// </summary>
    public class HasSkillOnBoard : DefaultCondition
    {
        [Newtonsoft.Json.JsonProperty] private SkillTarget _target;
        [Newtonsoft.Json.JsonProperty] private SkillFilter _filter;

        public HasSkillOnBoard(SimpleJSON.JSONNode param)
        {
            // SELF is the target by default. The same parameter also builds the skill filter.
            _target = SkillParamParser.Parse<SkillTarget>("target", param, SkillTarget.SELF);
            _filter = new SkillFilter(param);
        }

        [Newtonsoft.Json.JsonConstructor]
        public HasSkillOnBoard(SkillTarget target, SkillFilter filter)
        {
            _target = target;
            _filter = filter;
        }

        public SkillTarget Target { get { return _target; } }

        public SkillFilter SkillFilter { get { return _filter; } }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            if (!base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement) || visitor == null)
            {
                return false;
            }
            // SELF keeps the skill's side, ENEMY takes the inverted side, and any other value
            // accepts both sides.
            var targetRegion = _target == SkillTarget.SELF ? skill.Region :
                               _target == SkillTarget.ENEMY ? InvertRegion(skill.Region) : Region.BOTH;
            // The filter runs over all skills, using the turn model's lines, trap combo state,
            // clock-bomb flag and summons. The skill itself never counts toward its own condition.
            return _filter.Filter(visitor.StateMachine.AllSkills, mVisitor.FLines, mVisitor.TrapComboStatusManager, mVisitor.IsClockBombTraverse, mVisitor.SummonInfos)
                          .Any(s => s != skill && (targetRegion == Region.BOTH || s.Region == targetRegion));
        }
    }
}
