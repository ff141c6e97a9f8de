/*
 * Watcher definition paired with a clock bomb, set to the CLOCKBOMB clock type except when built
 * by the JSON constructor. Its id, life time, invoke timing and both conditions are fixed
 * overrides marked JsonIgnore, so they are derived rather than serialized. The id adds a suffix to
 * the wrapped definition's id. The start condition is AlwaysSuccess and the invoke condition is
 * OpponentTurn, so the watcher only acts on the side opposite its skill's region.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class ClockBombWatcherDef : AbstractClockSkillDef {
        public ClockBombWatcherDef(ISkillDef def) : base(def) { 
            ClockType = ClockType.CLOCKBOMB;
        }

        public ClockBombWatcherDef() {
            ClockType = ClockType.CLOCKBOMB;
        }

        [JsonConstructor]
        public ClockBombWatcherDef(Effects.ClockType clockType, int duration, ISkillDef originDef) 
            : base(clockType, duration, originDef) {}


        [JsonIgnore]
        public override string Id { get { return OriginDef.Id + "_bomb_watcher"; } }

        [JsonIgnore]
        public override string LifeTime_Begin { get { return "10B"; } }
        [JsonIgnore]
        public override string LifeTime_End { get { return "10B"; } }
        [JsonIgnore]
        public override List<string> InvokeTiming { get { return new List<string>() { "10B" }; } }
        [JsonIgnore]
        public override string Condition_Start { get { return "AlwaysSuccess"; } }
        [JsonIgnore]
        public override string Condition { get { return "OpponentTurn"; } }
        /// <summary>
        /// Public setter for Duration, so the owner can change the remaining count after
        /// construction.
        /// </summary>
        public void SetDuration(int value) {
            this.Duration = value;
        }

        public override string ToString() {
            return string.Format("[ClockBombWatcherDef]\n{0}", base.ToString());
        }

        /// <summary>
        /// Keeps the duration, but the wrapping constructor sets the clock type back to CLOCKBOMB.
        /// </summary>
        public override ISkillDef Clone() {
            return new ClockBombWatcherDef(OriginDef.Clone()) {
                Duration = this.Duration
            };
        }
    }
}
