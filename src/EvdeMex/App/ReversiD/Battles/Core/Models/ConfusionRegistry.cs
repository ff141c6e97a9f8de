using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 混乱
    /// The backstage cards under confusion (by uqid) and the turns they stay so. A confused card
    /// is not put where its owner chooses: its cell is drawn from the puttable ones, the same way
    /// on both sides of a PvP match since the draw depends only on the battle, the turn and the
    /// card.
    /// </summary>
    public class ConfusionRegistry
    {
        [JsonProperty] private Dictionary<string, int> _confused = new Dictionary<string, int>();

        public ConfusionRegistry()
        {
        }

        public ConfusionRegistry Clone()
        {
            return new ConfusionRegistry { _confused = new Dictionary<string, int>(_confused) };
        }

        public void Register(string cardUqId, int turns)
        {
            _confused[cardUqId] = Math.Max(turns, _confused.ContainsKey(cardUqId) ? _confused[cardUqId] : 0);
        }

        public void Remove(string cardUqId)
        {
            _confused.Remove(cardUqId);
        }

        public bool IsConfusing(IBattleCard card)
        {
            return card != null && _confused.ContainsKey(card.UqId);
        }

        public bool IsConfusing(string cardUqId)
        {
            return cardUqId != null && _confused.ContainsKey(cardUqId);
        }

        public List<string> GetAllConfusedCards()
        {
            return _confused.Keys.ToList();
        }

        /// <summary>
        /// One turn of confusion has gone.
        /// </summary>
        public void CountDown()
        {
            foreach (var key in _confused.Keys.ToList())
            {
                _confused[key]--;
                if (_confused[key] <= 0)
                {
                    _confused.Remove(key);
                }
            }
        }

        /// <summary>
        /// The cell where a confused card lands.
        /// </summary>
        public static ICell DecideLoction(string battleNo, string cardUqId, bool isPlayer, int turnCount, List<ICell> puttableCells)
        {
            if (puttableCells == null || puttableCells.Count == 0)
            {
                return null;
            }
            var seed = (battleNo ?? string.Empty) + ":" + cardUqId + ":" + isPlayer + ":" + turnCount;
            var hash = 17;
            foreach (var c in seed)
            {
                hash = unchecked(hash * 31 + c);
            }
            var ordered = puttableCells.OrderBy(c => c.Row).ThenBy(c => c.Col).ToList();
            return ordered[(hash & 0x7fffffff) % ordered.Count];
        }
    }
}
