/*
 * Defines skill-invocation conditions for a card-based Reversi battle, each extending
 * DefaultCondition and answering CanInvoke for a skill given the model visitor, the routing
 * visitor and a flag marking a call made as part of a group. Except for IsLeaderThenAlwaysSuccess,
 * each condition runs base.CanInvoke only when that flag is false, and combines its result with
 * its own board, deck or leader check. Settings come either from a SimpleJSON node at skill setup
 * or from the Newtonsoft JsonConstructor on deserialization. Equals first requires base.Equals and
 * then compares the configured fields, so conditions with the same settings compare equal.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

using Newtonsoft.Json;

using SimpleJSON;

using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 条件： 主導権保持時必ず成功
    /// </summary>
    public class IsLeaderThenAlwaysSuccess : DefaultCondition
    {
        public IsLeaderThenAlwaysSuccess() : base()
        {
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // A skill counts as a leader skill when its UqId matches either deck leader's primary
            // skill (if the skill is primary) or secondary skill (otherwise); empty leader slots
            // are skipped rather than compared.
            var isLeader = skill.IsPrimary ?
                (visitor.Deck_Self.Leader.Skill_Primary != null && visitor.Deck_Self.Leader.Skill_Primary.UqId == skill.UqId) ||
                (visitor.Deck_Opponent.Leader.Skill_Primary != null && visitor.Deck_Opponent.Leader.Skill_Primary.UqId == skill.UqId) :
                (visitor.Deck_Self.Leader.Skill_Secondary != null && visitor.Deck_Self.Leader.Skill_Secondary.UqId == skill.UqId) ||
                (visitor.Deck_Opponent.Leader.Skill_Secondary != null && visitor.Deck_Opponent.Leader.Skill_Secondary.UqId == skill.UqId);

            // base.CanInvoke is never consulted here; a group call also skips the IsPrevented
            // check, so a prevented leader skill still passes inside a group.
            return isLeader && (calledAsGroupElement || !skill.IsPrevented);
        }
    }

    /// <summary>
    /// 条件： 特定のトライブのとき
    /// </summary>
    public class ATKByTribe : DefaultCondition
    {
        [JsonProperty]
        private readonly Tribe _tribe;

        public ATKByTribe(JSONNode param) : base()
        {
            var tribeVar = param["var"];
            // Both a missing "var" object and a missing "tribe" key default to Tribe.ALL, which
            // later matches any leader.
            _tribe = tribeVar == null ? Tribe.ALL : tribeVar["tribe"] != null ? (Tribe)ToEnum<Tribe>(tribeVar["tribe"]) : Tribe.ALL;
        }

        [JsonConstructor]
        public ATKByTribe(Tribe tribe) : base()
        {
            _tribe = tribe;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // The tribe is tested against the opponent deck's leader, not the skill owner's;
            // Tribe.ALL passes regardless of the leader.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) &&
                (_tribe == Tribe.ALL || _tribe == visitor.Deck_Opponent.Leader.Tribe);
        }

        public override int GetHashCode()
        {
            // Only the tribe is hashed, which agrees with Equals, since that compares only the
            // tribe beyond base.Equals.
            return _tribe.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            ATKByTribe other = obj as ATKByTribe;
            if (other == null)
            {
                return false;
            }

            return other._tribe == this._tribe;
        }
    }

    /// <summary>
    /// 条件： 発動判定地点の周囲にトライブのカードがあるとき
    /// </summary>
    public class AroundTribe : DefaultCondition
    {
        [JsonProperty]
        private readonly Tribe _tribe;

        [JsonProperty]
        private readonly SkillTarget _target;

        public AroundTribe(JSONNode param)
        {
            // A missing tribe means Tribe.ALL; a missing target means SkillTarget.UNKNOWN.
            _tribe = param["var"]["tribe"] == null ? Tribe.ALL : (Tribe)ToEnum<Tribe>(param["var"]["tribe"]);
            _target = param["var"]["target"] == null ? SkillTarget.UNKNOWN : (SkillTarget)ToEnum<SkillTarget>(param["var"]["target"]);
        }

        [JsonConstructor]
        public AroundTribe(Tribe tribe, SkillTarget target)
        {
            _tribe = tribe;
            _target = target;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            Region treg = mVisitor.TurnRegion;
            // Only SELF looks at the current turn's region; every other target, UNKNOWN included,
            // looks at the inverted region.
            var reg = _target == SkillTarget.SELF ? treg : treg.InvertRegion();

            // Passes only when at least one cell around the skill's location belongs to the chosen
            // region and matches the tribe filter.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) &&
                visitor.Board.DetectAroundCellWithCondition(skill.Location, reg, _tribe) > 0;
        }

        public override int GetHashCode()
        {
            // Each field multiplies the running value, e.g. tribe 1 and target 2 give 23 * 38 =
            // 874, then 874 * 39 = 34086.
            int hash = 23;
            hash *= 37 + (int)_tribe;
            hash *= 37 + (int)_target;
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            AroundTribe other = obj as AroundTribe;
            if (other == null)
            {
                return false;
            }

            return other._tribe == this._tribe && other._target == this._target;
        }
    }

    /// <summary>
    /// 条件: 発動者の場所が隅！
    /// </summary>
    public class PlacedCorner : DefaultCondition
    {
        public PlacedCorner() : base() { }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // A null skill, a skill without a location, or a location with no cell fails before
            // the base check is reached.
            if (skill == null)
                return false;
            if (!skill.HasLocation)
                return false;
            ICell cell = mVisitor.Board.GetCellByLocation(skill.Location);
            if (cell == null)
                return false;

            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && cell.IsCorner;
        }
    }

    /// <summary>
    /// 条件: 隅に置かれたカードの枚数
    /// </summary>
    public class PlacedCornerCount : DefaultCondition
    {
        /// <summary>
        /// 条件判定対象チーム
        /// </summary>
        [JsonProperty]
        protected readonly SkillTarget _target_cond;
        /// <summary>
        /// 枚数指定　絶対値
        /// </summary>
        [JsonProperty]
        private readonly int _absl_cond;
        /// <summary>
        /// 条件評価
        /// </summary>
        [JsonProperty]
        private readonly string _compare;

        public PlacedCornerCount(SimpleJSON.JSONNode param)
        {
            var xParam = param["param"];
            var xVar = param["var"];
            _target_cond = xVar["target_cond"] == null ? SkillTarget.UNKNOWN : (SkillTarget)ToEnum<SkillTarget>(xVar["target_cond"]);
            // The threshold is read from "param" first, then from "var", passed through
            // ResolveParamAbsolute and truncated to int; with neither key it is 0.
            _absl_cond = xParam != null && xParam["absl_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(xParam["absl_cond"].AsFloat) :
                xVar != null && xVar["absl_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(xVar["absl_cond"].AsFloat) : 0;
            // With no "compare" key the count must equal the threshold exactly.
            _compare = xVar["compare"] == null ? "==" : xVar["compare"].Value;
        }

        [JsonConstructor]
        public PlacedCornerCount(SkillTarget target_cond, int absl_cond, string compare)
        {
            _target_cond = target_cond;
            _absl_cond = absl_cond;
            _compare = compare;
        }

        public SkillTarget TargetCond { get { return _target_cond; } }
        public string Compare { get { return _compare; } }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // An UNKNOWN team fails outright, even for a group call.
            if (_target_cond == SkillTarget.UNKNOWN)
            {   // コンフィグエラー
                return false;
            }

            Region tReg = mVisitor.TurnRegion;
            SkillTarget t_cond = _target_cond;
            // 発動済みスキルの可能性があるので、スキル側の持ち主から比較対象を解決する
            if (skill.Region != tReg)
            {
                // When the skill's owner is not the player whose turn it is, SELF and ENEMY swap
                // so they stay relative to the owner; every other value becomes BOTH. Example:
                // SELF set, turn region A, skill owned by B gives ENEMY, which resolves to A
                // inverted, that is B's corners.
                t_cond = _target_cond == SkillTarget.SELF ? SkillTarget.ENEMY :
                    _target_cond == SkillTarget.ENEMY ? SkillTarget.SELF : SkillTarget.BOTH;
            }

            Region cReg = t_cond == SkillTarget.SELF ? tReg :
                t_cond == SkillTarget.ENEMY ? tReg.InvertRegion() : Region.BOTH;
            // Corners are counted from the snapshot taken before this turn's piece was placed, so
            // the piece just put is not included.
            int cnt = mVisitor.FilledCell_BeforePutPiece.Count(cell => !cell.IsEmpty && cell.IsCorner &&
                (cReg == Region.BOTH || cell.Region == cReg));
            bool compared;
            // Example: compare ">=" with threshold 2 and three owned corners gives true; any
            // unrecognised operator string is treated as "==".
            switch (_compare)
            {
                case ">=": compared = cnt >= _absl_cond; break;
                case "<=": compared = cnt <= _absl_cond; break;
                case "==":
                default: compared = cnt == _absl_cond; break;
            }

            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && compared;
        }

        public override int GetHashCode()
        {
            int hash = 23;
            hash *= 37 + (int)_target_cond;
            // _compare is left out of the hash; Equals still compares it, so conditions differing
            // only there share a hash but are not equal.
            hash *= 37 + _absl_cond;
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            PlacedCornerCount other = obj as PlacedCornerCount;
            if (other == null)
            {
                return false;
            }

            return other._target_cond == this._target_cond && other._absl_cond == this._absl_cond && other._compare == this._compare;
        }
    }

    /// <summary>
    /// 条件: 指定されたトライブのカードが場上にあるか
    /// </summary>
    public class HasTribe : DefaultCondition
    {
        [JsonProperty]
        protected readonly Tribe _tribe;
        [JsonProperty]
        protected readonly SkillTarget _target;
        [JsonProperty]
        protected readonly SkillRange _range;
        [JsonProperty]
        protected readonly CountPhaseType _count_phase_cond;

        public HasTribe(JSONNode param)
        {
            // Keys are tried in order: the "cond2" form, then "cond", then the bare name, with
            // Tribe.ALL as the last fallback; target and range below follow the same order,
            // defaulting to UNKNOWN and BOARD.
            _tribe = SkillParamParser.Parse<Tribe?>("tribe_cond2", param) ??
                SkillParamParser.Parse<Tribe?>("tribe_cond", param) ?? 
                SkillParamParser.Parse<Tribe?>("tribe", param) ?? Tribe.ALL;
            _target = SkillParamParser.Parse<SkillTarget?>("target_cond2", param) ??
                SkillParamParser.Parse<SkillTarget?>("target_cond", param) ?? 
                SkillParamParser.Parse<SkillTarget?>("target", param) ?? SkillTarget.UNKNOWN;
            _range = SkillParamParser.Parse<SkillRange?>("range_cond2", param) ?? 
                SkillParamParser.Parse<SkillRange?>("range_cond", param) ?? 
                SkillParamParser.Parse<SkillRange?>("range", param) ?? SkillRange.BOARD;
            // Without "count_phase_cond" the board is counted after flips, not at turn start.
            _count_phase_cond = SkillParamParser.Parse("count_phase_cond", param, CountPhaseType.AFTER_FLIPPED);
        }

        [JsonConstructor]
        public HasTribe(Tribe tribe, SkillTarget target, SkillRange range, CountPhaseType count_phase_cond)
        {
            _tribe = tribe;
            _target = target;
            _range = range;
            _count_phase_cond = count_phase_cond;
        }

        public virtual bool IsInRange(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            Region nReg = mVisitor.TurnRegion;
            // SELF checks the current turn's region; any other target checks the opponent's
            // region.
            Region reg = _target == SkillTarget.SELF ? nReg :
                BattleUtils.InvertRegion(nReg);
            switch(_range)
            {
                case SkillRange.BACKSTAGE:
                    {
                        // For BACKSTAGE the board is not examined: the result is whether the
                        // chosen deck's backstage has any card of the tribe, or any card at all
                        // for Tribe.ALL.
                        IBackStage stage = (_target == SkillTarget.SELF ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage);
                        return stage.AllEntries.Any(card => _tribe == Tribe.ALL || card.Tribe == _tribe);
                    }
                default:
                    break;
            }


            // TURN_START counts the cells as they were before this turn's placement; any other
            // phase counts the board's current filled cells.
            IEnumerable<ICell> cells = _count_phase_cond == CountPhaseType.TURN_START ? mVisitor.FilledCell_BeforePutPiece : visitor.Board.FilledCells;
            // Only cells holding a card in the chosen region are counted, and one match is enough
            // to pass.
            int cnt = cells.Count(cell => cell.HasCard && cell.Region == reg &&
                (_tribe == Tribe.ALL || cell.CardTribe == _tribe));
            return cnt > 0;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            if (_target == SkillTarget.UNKNOWN)
            {   // コンフィグエラー
                return false;
            }
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && IsInRange(mVisitor, visitor);
        }

        public override int GetHashCode()
        {
            int hash = 23;
            // Range and count phase are left out of the hash though Equals compares them; equal
            // objects still hash alike.
            hash *= 37 + (int)_tribe;
            hash *= 37 + (int)_target;
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            HasTribe other = obj as HasTribe;
            if (other == null)
            {
                return false;
            }

            return other._tribe == this._tribe && other._target == this._target &&
                other._range == this._range && other._count_phase_cond == this._count_phase_cond;
        }
    }


}
