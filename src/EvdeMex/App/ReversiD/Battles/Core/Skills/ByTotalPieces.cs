/*
 * Counts occupied cells on the live board that belong to the turn owner, to the other side, or to
 * both. Which one depends on a target read from the JSON "var" node or from Newtonsoft.Json.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class ByTotalPieces : AbstractCalcMethod
    {
        public SkillTarget Target => _target;

        public ByTotalPieces(JSONNode param)
        {
            // The target string is upper-cased before Enum.Parse, so "self" maps to SELF. A name
            // that matches no SkillTarget member makes Enum.Parse throw, and an absent var node or
            // target key gives UNKNOWN.
            _target = (param["var"] != null && param["var"]["target"] != null) ? (SkillTarget)Enum.Parse(typeof(SkillTarget), param["var"]["target"].Value.ToUpperInvariant()) : SkillTarget.UNKNOWN;
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByTotalPieces(SkillTarget target)
        {
            _target = target;
        }

        /// <summary>
        /// 盤面を走査してスキルのターゲットに応じた置かれた枚数をカウントする
        /// </summary>
        public override float Value(ModelVisitor turnModel)
        {
            Region turnOwnerRegion = turnModel.IsPlayersTurn ? turnModel.PlayersRegion : turnModel.OpponentsRegion;
            Region InvertRegion = turnOwnerRegion.InvertRegion();
            // Empty cells never count. BOTH accepts any region, while UNKNOWN or any other target
            // matches no cell and yields 0.
            var board = turnModel.Board.AllCells.Where(cell => (cell.IsEmpty == false && ((_target == SkillTarget.SELF) ? cell.Region == turnOwnerRegion : (_target == SkillTarget.ENEMY) ? cell.Region == InvertRegion : (_target == SkillTarget.BOTH))));

            return board.Count();
        }

        [Newtonsoft.Json.JsonProperty]
        readonly SkillTarget _target;

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + _target.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ByTotalPieces;
            if (other == null) { return false; }
            return other._target == _target;
        }
    }
}
