/*
 * Defines a clock skill that wraps another skill definition, fixes its own timing and condition
 * names, and derives its Id from the wrapped definition.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class LifeTimeWatcherDef : AbstractClockSkillDef
    {
        /// <summary>
        /// ClockType is set to LIFETIME after the base constructor runs. The JSON constructor
        /// instead keeps whatever clock type was serialized.
        /// </summary>
        public LifeTimeWatcherDef(ISkillDef def) : base(def)
        {
            this.ClockType = ClockType.LIFETIME;
        }

        [JsonConstructor]
        public LifeTimeWatcherDef(ClockType clockType, int duration, ISkillDef originDef)
            : base(clockType, duration, originDef)
        { }

        [JsonIgnore]
        public override string Id
        {
            get
            {
                // For example, an origin Id of "abc" gives "abc_lifetime_watcher".
                return OriginDef.Id + "_lifetime_watcher";
            }
        }

        [JsonIgnore]
        public override string LifeTime_Begin
        {
            get
            {
                return "10B";
            }
        }

        [JsonIgnore]
        public override string LifeTime_End
        {
            get
            {
                return "10B";
            }
        }

        /// <summary>
        /// A new list is built on each read, so changes a caller makes to it don't carry over to
        /// later reads.
        /// </summary>
        [JsonIgnore]
        public override List<string> InvokeTiming
        {
            get
            {
                return new List<string> { "10B" };
            }
        }

        [JsonIgnore]
        public override string Condition_Start
        {
            get
            {
                return "AlwaysSuccess";
            }
        }

        [JsonIgnore]
        public override string Condition
        {
            get
            {
                return "OpponentTurn";
            }
        }

        public override string ToString()
        {
            return string.Format("[LifeTimeWatcher]\n{0}", base.ToString());
        }

        /// <summary>
        /// The clone wraps a clone of the origin definition through the ISkillDef constructor, so
        /// its ClockType becomes LIFETIME. Only Duration is copied from this instance.
        /// </summary>
        public override ISkillDef Clone()
        {
            return new LifeTimeWatcherDef(this.OriginDef.Clone())
            {
                Duration = base.Duration,
            };
        }
    }
}
