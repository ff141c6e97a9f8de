using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// A skill that lives a number of turns: its clock counts down in 10B through the watcher it
    /// creates, and the skill dies when it reaches 0.
    /// </summary>
    public class LifeTimeClockDef : AbstractClockSkillDef
    {
        public LifeTimeClockDef(ISkillDef def) : base(def)
        {
            ClockType = Effects.ClockType.CONTENT;
        }

        public LifeTimeClockDef()
        {
            ClockType = Effects.ClockType.CONTENT;
        }

        [JsonConstructor]
        public LifeTimeClockDef(Effects.ClockType clockType, int duration, ISkillDef originDef)
            : base(clockType, duration, originDef) { }

        public ISkillDef CreateWatcher()
        {
            return new LifeTimeWatcherDef(this);
        }

        public override ISkillDef Clone()
        {
            return new LifeTimeClockDef(OriginDef.Clone())
            {
                Duration = this.Duration
            };
        }

        public override string ToString()
        {
            return string.Format("[LifeTimeClockDef]\n{0}", base.ToString());
        }
    }

    /// <summary>
    /// Every skill made by SkillFactory passes here, so that a recording battle could wrap it;
    /// the records are taken by the Recordable_ effects and states, so the skill stays as made.
    /// </summary>
    public static class RecordableSkill
    {
        public static ISkill GetRecordableSkill(ISkill skill)
        {
            return skill;
        }
    }
}
