using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// A clock (a life time or a bomb count) whose count a haste or delay changed this turn:
    /// the clock's skill (uqid, cell), the kind of change (HASTE or DELAY), the count after it,
    /// the change, and the order in which the changes are shown.
    /// </summary>
    public class ChangedClock
    {
        public ChangedClock(string uqId, ILocation location, SkillType type, int after, int delta, int priotity)
        {
            UqId = uqId;
            Location = location;
            Type = type;
            After = after;
            Delta = delta;
            Priotity = priotity;
        }

        public string UqId { get; private set; }
        public ILocation Location { get; private set; }
        public SkillType Type { get; private set; }
        public int After { get; private set; }
        public int Delta { get; private set; }
        public int Priotity { get; private set; }
    }
}
