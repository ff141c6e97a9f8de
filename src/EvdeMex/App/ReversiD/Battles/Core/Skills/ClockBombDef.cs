/*
 * Clock skill definition that wraps another definition and sets the CONTENT clock type in its
 * non-JSON constructors. The JSON constructor keeps whatever type was stored. CreateWatcher builds
 * the paired watcher definition from this bomb, and Clone copies the wrapped definition together
 * with the duration.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class ClockBombDef : AbstractClockSkillDef {
        public ClockBombDef(ISkillDef def) : base(def) { 
            ClockType = ClockType.CONTENT;
        }

        public ClockBombDef() {
            ClockType = ClockType.CONTENT;
        }

        [JsonConstructor]
        public ClockBombDef(Effects.ClockType clockType, int duration, ISkillDef originDef) 
                              : base(clockType, duration, originDef) {}

        public override string ToString() {
            return string.Format("[ClockBombDef]\n{0}", base.ToString());
        }

        public ISkillDef CreateWatcher() {
            return new ClockBombWatcherDef(this);
        }

        /// <summary>
        /// The clone is built through the wrapping constructor, so its clock type comes out as
        /// CONTENT.
        /// </summary>
        public override ISkillDef Clone() {
            return new ClockBombDef(OriginDef.Clone()) {
                Duration = this.Duration
            };
        }
    }
}
