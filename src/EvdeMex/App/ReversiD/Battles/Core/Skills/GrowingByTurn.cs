/*
 * Produces a bonus that grows by a fixed step every two turns after the first call to Value,
 * keeping the starting turn as mutable state on the instance.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class GrowingByTurn : AbstractCalcMethod
    {
        [JsonProperty]
        readonly float _append;
        [JsonProperty]
        int _startTurn;

        public GrowingByTurn(JSONNode param)
        {
            if (param == null) { return; }
            var varNode = param["var"];
            var paramNode = param["param"];

            // Stored as float but truncated through int first, so an append of 1.5 becomes 1.
            _append = (paramNode["append"] != null) ? (int)paramNode["append"].AsFloat : (varNode["append"] != null) ? (int)varNode["append"].AsFloat : 0;
        }

        [JsonConstructor]
        public GrowingByTurn(int startTurn, float append)
        {
            _startTurn = startTurn;
            _append = append;
        }

        public override float Value(ModelVisitor turnModel)
        {
            // A start turn of 0 means not started: the current turn is recorded and no bonus is
            // given yet.
            if (_startTurn == 0)
            {
                _startTurn = turnModel.TurnCount;
                return 0;
            }
            else
            {
                return _append * (GetLevel(turnModel) - 1);
            }
        }

        int GetLevel(ModelVisitor mVisitor)
        {
            return GetLevel(mVisitor.TurnCount);
        }

        public int GetLevel(int turnCount)
        {
            if(_startTurn == 0)
            {
                return 1;
            }
            int turnDiff = (turnCount - _startTurn);
            // Integer division: with start 5, turn 6 gives level 1 and turn 9 gives level 3, so
            // Value returns 2 * append.
            return (turnDiff / 2) + 1;
        }
    }
}
