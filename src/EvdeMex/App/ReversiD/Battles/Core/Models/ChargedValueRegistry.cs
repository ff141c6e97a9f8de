/*
 * Stores, per skill UqId, the start turn, first value, step and cap of a charge, and works out the
 * current value from the turn count on each call instead of updating it every turn. Clone copies
 * the dictionary but shares the Charge entries. Because Register always stores a new entry, a
 * later Register on one copy doesn't show in the other.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Utils.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// チャージ
    /// The value of a charge skill grows by a step each turn from the turn it was set, up to its
    /// max.
    /// </summary>
    public class ChargedValueRegistry
    {
        private class Charge
        {
            public int StartTurn;
            public float Initial;
            public float Step;
            public float Max;
        }

        [JsonProperty] private Dictionary<string, Charge> _charges = new Dictionary<string, Charge>();

        public ChargedValueRegistry()
        {
        }

        public ChargedValueRegistry Clone()
        {
            return new ChargedValueRegistry { _charges = new Dictionary<string, Charge>(_charges) };
        }

        public void Register(string skillUqId, int startTurn, float initial, float step, float max)
        {
            // Registering the same skill again replaces its entry and restarts the charge.
            _charges[skillUqId] = new Charge { StartTurn = startTurn, Initial = initial, Step = step, Max = max };
        }

        public bool HasChargedValue(string skillUqId)
        {
            return skillUqId != null && _charges.ContainsKey(skillUqId);
        }

        public float GetChargedValue(string skillUqId, int turnCount)
        {
            Charge c;
            if (skillUqId == null || !_charges.TryGetValue(skillUqId, out c))
            {
                return 0f;
            }
            // A side's turns come every other turn count.
            var turns = STMath.Max(0, (turnCount - c.StartTurn) / 2);
            return STMath.Min(c.Max, c.Initial + c.Step * turns);
        }

        public bool IsMax(string skillUqId, float value)
        {
            Charge c;
            // An unregistered skill is never at max.
            return skillUqId != null && _charges.TryGetValue(skillUqId, out c) && value >= c.Max;
        }
    }
}
