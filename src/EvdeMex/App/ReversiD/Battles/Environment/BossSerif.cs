using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    /// <summary>
    /// One line of the boss: its text and what the boss does while saying it.
    /// </summary>
    public class Serif
    {
        public Serif(string value, BattleUIAction action, string result = null)
        {
            Value = value;
            Action = action;
            Result = result;
        }

        public string Value { get; private set; }
        public BattleUIAction Action { get; private set; }

        /// <summary>
        /// The result ("win", "lose", "clear") the line is said after; null for any.
        /// </summary>
        public string Result { get; private set; }

        public bool IsFor(BattleResult result)
        {
            if (string.IsNullOrEmpty(Result)) return true;
            var r = Result.ToLowerInvariant();
            switch (result)
            {
                case BattleResult.WIN: return r == "win" || r == "lose_as_enemy";
                case BattleResult.CLEAR: return r == "clear" || r == "win";
                case BattleResult.LOSE:
                case BattleResult.GIVEUP: return r == "lose";
            }
            return false;
        }

        public static Serif Create(JSONNode node)
        {
            var action = default(BattleUIAction);
            if (node["action"] != null && !string.IsNullOrEmpty(node["action"].Value))
            {
                System.Enum.TryParse(node["action"].Value.ToUpperInvariant(), out action);
            }
            return new Serif(node["text"] != null ? node["text"].Value : node.Value, action,
                             node["result"] != null ? node["result"].Value : null);
        }
    }

    /// <summary>
    /// ボスのセリフ
    /// What the boss says before the battle, after it, after the extra battle, and after the
    /// how-to battle.
    /// </summary>
    public class BossSerif
    {
        private readonly Serif[] _before;
        private readonly Serif[] _after;
        private readonly Serif[] _extraAfter;

        public BossSerif(JSONArray before, JSONArray after, JSONArray extraAfter)
        {
            _before = ToSerifs(before);
            _after = ToSerifs(after);
            _extraAfter = ToSerifs(extraAfter);
        }

        private static Serif[] ToSerifs(JSONArray array)
        {
            return array == null ? new Serif[0] : array.Childs.Select(Serif.Create).ToArray();
        }

        public bool IsEmpty { get { return _before.Length == 0 && _after.Length == 0 && _extraAfter.Length == 0; } }

        public Serif[] GetSerifBefore() { return _before; }
        public Serif[] GetSerifAfter(BattleResult result) { return _after.Where(s => s.IsFor(result)).ToArray(); }
        public Serif[] GetSerifExtraAfter(BattleResult result) { return _extraAfter.Where(s => s.IsFor(result)).ToArray(); }
        public Serif[] GetHowToBattleSerifAfter(BattleResult result) { return _after.Where(s => s.IsFor(result)).ToArray(); }
    }

    /// <summary>
    /// The wave whose map decides the initiative of a quest: the enemy's first.
    /// </summary>
    public static class CellType
    {
        public const int ENEMY = 1;
    }
}
