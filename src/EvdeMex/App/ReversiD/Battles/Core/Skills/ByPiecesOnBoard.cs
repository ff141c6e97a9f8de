/*
 * Counts cells owned by the turn owner or by the other side, optionally filtered by card tribe and
 * by whether a character card is on the cell. The settings come from the JSON "var" node or from
 * Newtonsoft.Json. Value counts either a snapshot of the cells filled before the piece was placed
 * or the live board.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class ByPiecesOnBoard : AbstractCalcMethod
    {
        public SkillTarget Target => _target;

        public ByPiecesOnBoard(JSONNode param)
        {
            _target = ToEnum<SkillTarget>("target", param["var"]);
            _tribe = ToEnum<Tribe>("tribe", param["var"]);
            // A missing var node or a missing count_phase key defaults to TURN_START, which counts
            // the pre-placement snapshot.
            _count_phase = (param["var"] == null || param["var"]["count_phase"] == null) ? CountPhaseType.TURN_START : ToEnum<CountPhaseType>("count_phase", param["var"]);
            _onlyCountChara = param["var"] != null && param["var"]["onlyCountChara"].AsBool;
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByPiecesOnBoard(SkillTarget target, Tribe tribe, CountPhaseType count_phase, bool onlyCountChara)
        {
            _target = target;
            _tribe = tribe;
            _count_phase = count_phase;
            _onlyCountChara = onlyCountChara;
        }

        /// <summary>
        /// 盤面を走査してスキルのターゲットに応じた置かれた枚数をカウントする
        /// </summary>
        public override float Value(ModelVisitor turnModel)
        {
            // Ownership is relative to whose turn it is. SELF means the turn owner's region, and
            // any other target means the inverted region.
            Region turnOwnerRegion = turnModel.IsPlayersTurn ? turnModel.PlayersRegion : turnModel.OpponentsRegion;
            Region InvertRegion = turnOwnerRegion.InvertRegion();
            var cellArray = (_count_phase == CountPhaseType.TURN_START) ? turnModel.FilledCell_BeforePutPiece : turnModel.Board.AllCells;

            // A cell passes when three checks hold: its region matches; the flag is off or the
            // cell's tribe differs from the default Tribe value; and the tribe filter is ALL or
            // equals the cell's tribe.
            var board = cellArray.Where(cell => ((_target == SkillTarget.SELF) ? cell.Region == turnOwnerRegion : cell.Region == InvertRegion)
            && (!_onlyCountChara || cell.CardTribe != default(Tribe)) &&
                ((_tribe == Tribe.ALL) || cell.CardTribe == _tribe));
            return board.Count();
        }

        [Newtonsoft.Json.JsonProperty]
        readonly SkillTarget _target;
        [Newtonsoft.Json.JsonProperty]
        readonly Tribe _tribe;
        [Newtonsoft.Json.JsonProperty]
        protected readonly CountPhaseType _count_phase;
        [Newtonsoft.Json.JsonProperty]
        protected readonly bool _onlyCountChara;

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + _target.GetHashCode();
            hash = hash * 23 + _tribe.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ByPiecesOnBoard;
            if (other == null) { return false; }
            return other._target == _target && other._tribe == _tribe && other._count_phase == _count_phase;
        }
    }
}
