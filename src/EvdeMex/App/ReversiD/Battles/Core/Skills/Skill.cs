/*
 * Joins a skill definition with a start condition, an invoke condition, an effect and a
 * calculation method, and adds runtime prevention, started and dead flags. Most read-only
 * properties forward to the definition. Callers check CanStart or CanInvoke and then call an
 * Invoke overload. Each overload runs the effect with this skill's calculation method and then
 * reports a skill to the turn model's trap combo manager. After deserialization, FixReference
 * replaces the definition with the matching one held by a card or by another skill. It wraps that
 * definition again in the same clock, watcher or bomb kind the current definition had.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    using EvdeMex.App.ReversiD.Battles.Core.Models;
    using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class Skill : ISkill
    {
        /// <summary>
        /// This field is private but still serialized, and it is the only source of IsPrevented.
        /// </summary>
        [JsonProperty]
        private PriventState PState;

        public ISkillCondition Condition { get; protected set; }

        public ISkillCondition Condition_Start { get; set; }

        // properties
        public ISkillDef SkillDef { get; private set; }
        public ISkillEffect Effect { get; protected set; }
        public ICalcMethod Method { get; protected set; }

        /// <summary>
        /// Both Privent and EternalPrivent count as prevented.
        /// </summary>
        public bool IsPrevented
        {
            get
            {
                return (this.PState == PriventState.Privent || this.PState == PriventState.EternalPrivent);
            }
        }

        public bool IsStarted { get; set; }

        public bool IsDead { get; set; }

        [JsonIgnore]
        public int Level { get { return this.SkillDef.Level; } }
        [JsonIgnore]
        public Region Region { get { return this.SkillDef.Region; } }
        [JsonIgnore]
        public ILocation Location { get { return this.SkillDef.Location; } }
        [JsonIgnore]
        public bool HasLocation { get { return this.SkillDef.HasLocation; } }
        [JsonIgnore]
        public bool IsPrimary { get { return this.SkillDef.IsPrimary; } }
        [JsonIgnore]
        public virtual string Id { get { return this.SkillDef.Id; } }
        [JsonIgnore]
        public virtual string UqId { get { return this.SkillDef.UqId; } }
        [JsonIgnore]
        public virtual string Name { get { return this.SkillDef.Name; } }
        [JsonIgnore]
        public virtual string Description { get { return this.SkillDef.Description; } }
        [JsonIgnore]
        public virtual bool Comboable { get { return this.SkillDef.Comboable; } }
        [JsonIgnore]
        public virtual bool IsTrap { get { return this.SkillDef.IsTrap; } }
        [JsonIgnore]
        public virtual bool IsAura { get { return this.SkillDef.IsAura; } }
        [JsonIgnore]
        public virtual SkillType Type { get { return this.SkillDef.Type; } }
        [JsonIgnore]
        public virtual bool IsKeep { get { return this.SkillDef.Keep; } }
        [JsonIgnore]
        public virtual bool NeedIcon { get { return this.SkillDef.Icon; } }
        public virtual bool IsComposite { get { return this.SkillDef.IsComposite; } }
        /// <summary>
        /// This is set from outside rather than read from the definition. Clone copies it, but the
        /// JSON constructor does not take it.
        /// </summary>
        public virtual bool IsSummonedSkill { get; set; }


        // constructors
        public Skill(ISkillDef def, ISkillCondition condition_start, ISkillCondition condition, ISkillEffect effect, ICalcMethod method)
        {
            this.SkillDef = def;
            // When a trap definition has no start condition it gets AlwaysSuccess; other
            // definitions get NullCondition. Every other missing part is replaced by its
            // null-object type.
            if (def.IsTrap)
            {
                this.Condition_Start = condition_start ?? new AlwaysSuccess();
            }
            else
            {
                this.Condition_Start = condition_start ?? new NullCondition();
            }
            this.Condition = condition ?? new NullCondition();
            this.Effect = effect ?? new NullSkillEffect();
            this.Method = method ?? new NullCalcMethod();
        }

        /// <summary>
        /// Assigns the arguments exactly as given, without the null-object defaults, so any part
        /// that is missing stays null.
        /// </summary>
        [JsonConstructor]
        internal Skill(ISkillDef skillDef, ISkillEffect effect, ISkillCondition condition_Start, ISkillCondition condition, ICalcMethod method, PriventState pState, bool isStarted, bool isDead)
        {
            this.SkillDef = skillDef;
            this.Effect = effect;
            this.Condition_Start = condition_Start;
            this.Condition = condition;
            this.Method = method;
            this.PState = pState;
            this.IsStarted = isStarted;
            this.IsDead = isDead;
        }

        public Skill()
        {
        }

        internal enum PriventState
        {
            UnPrivent,
            Privent,
            EternalPrivent
        }

        // methods
        public void Privent(bool eternal)
        {
            // Overwrites whatever state was there before, including EternalPrivent.
            this.PState = eternal ? PriventState.EternalPrivent : PriventState.Privent;
        }

        public void UnPrivent()
        {
            // UnPrivent never lifts eternal prevention.
            if (this.PState == PriventState.EternalPrivent)
                return;
            this.PState = PriventState.UnPrivent;
        }
        public void OverrideCondition_Start(ISkillCondition cond_start)
        {
            this.Condition_Start = cond_start;
        }

        public void OverrideCondition(ISkillCondition cond)
        {
            this.Condition = cond;
        }

        /// <summary>
        /// The clone gets the same definition, condition, effect and method references. Because it
        /// is built through the public constructor, a null part becomes a null object in the clone.
        /// The four flags are copied after construction.
        /// </summary>
        public ISkill Clone()
        {
            return new Skill(this.SkillDef, this.Condition_Start, this.Condition, this.Effect, this.Method)
            {
                PState = this.PState,
                IsDead = this.IsDead,
                IsStarted = this.IsStarted,
                IsSummonedSkill = this.IsSummonedSkill
            };
        }

        /// <summary>
        /// First looks for a card whose primary or secondary skill, chosen by IsPrimary, has this
        /// UqId. If none is found, it looks among allSKills for the same UqId and IsPrimary, and
        /// unwraps LifeTime clock or watcher definitions to their OriginDef. If neither search
        /// finds anything, SkillDef is left unchanged.
        /// </summary>
        public void FixReference(IEnumerable<IBattleCard> allCards, IEnumerable<ISkill> allSKills)
        {
            if (this.SkillDef == null)
            {
                return;
            }
            var c = allCards.FirstOrDefault(x => (this.IsPrimary && x.Skill_Primary.UqId == this.SkillDef.UqId) || (!this.IsPrimary && x.Skill_Secondary.UqId == this.SkillDef.UqId));
            var orgDef = c == null ? null : (this.IsPrimary ? c.Skill_Primary : !this.IsPrimary ? c.Skill_Secondary : this.SkillDef);
            if (orgDef == null)
            {
                var a = allSKills.FirstOrDefault(s => s.UqId == this.UqId && s.IsPrimary == this.IsPrimary);
                if (a == null)
                {
                    return;
                }
                var ds = a.SkillDef;
                var lc = ds as LifeTimeClockDef;
                var lw = ds as LifeTimeWatcherDef;
                if (lc != null)
                {
                    orgDef = lc.OriginDef;
                }
                else if (lw != null)
                {
                    orgDef = lw.OriginDef;
                }
                else
                {
                    orgDef = ds;
                }
            }
            // The found definition is wrapped again to match the current wrapper kind. For
            // example, if the current definition is a LifeTimeWatcherDef, a new LifeTimeClockDef
            // is built around the found definition and its watcher is created from that.
            if (this.SkillDef is LifeTimeClockDef)
            {
                orgDef = new LifeTimeClockDef(orgDef);
            }
            else if (this.SkillDef is LifeTimeWatcherDef)
            {
                orgDef = new LifeTimeClockDef(orgDef).CreateWatcher();
            }
            else if (this.SkillDef is ClockBombDef)
            {
                orgDef = new ClockBombDef(orgDef);
            }
            else if (this.SkillDef is ClockBombWatcherDef)
            {
                orgDef = new ClockBombDef(orgDef).CreateWatcher();
            }
            this.SkillDef = orgDef;
        }

        // static methods
        public static ICalcMethod GetSkillCalcMethod<T>(ISkill skill)
        {
            if (skill == null)
                return null;
            var method = skill.Method;
            if (method == null)
                return null;
            if (method is T)
                return method;
            var cmg = method as CalcMethodGroup;
            return cmg == null ? null : (cmg.GetMethodByType<T>());
        }

        /// <summary>
        /// Only the direct members of an And or Or group are checked, so a match nested inside an
        /// inner group is not found.
        /// </summary>
        public static ISkillCondition GetSkillCondition<T>(ISkill skill)
        {
            if (skill == null)
                return null;
            var cond = skill.Condition;
            if (cond == null)
                return null;

            if (cond is T)
                return cond;
            var andc = cond as AndCondGroup;
            var orc = cond as OrCondGroup;
            return andc != null ? andc.GetConds().FirstOrDefault(m => m is T) :
                    orc != null ? orc.GetConds().FirstOrDefault(m => m is T) : null;
        }

        public override string ToString()
        {
            return string.Format(
"{0}<{1}> <{2}> {3}\n        region: {4}\n        type: {5}\n        effect: {6}\n        cond: {7}\n        primary: {8}\n        IsDead: {9}"
            , Name, Id, IsPrimary ? "Primary" : "COMBO", UqId, Region
            , Type, Effect, Condition, IsPrimary ? "yes" : "no", IsDead);
        }

        /// <summary>
        /// Each step multiplies by 23 plus a part's hash. The runtime type name is included, while
        /// the flags that Equals compares are left out.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash *= 23 + this.SkillDef.GetHashCode();
            hash *= 23 + this.Condition.GetHashCode();
            hash *= 23 + this.Effect.GetHashCode();
            hash *= 23 + this.Method.GetHashCode();
            hash *= 23 + this.GetType().FullName.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Accepts any ISkill and compares the four parts with their own Equals, plus the
        /// prevented, started and dead flags. Condition_Start and IsSummonedSkill are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var m = obj as ISkill;
            return m != null
                && m.SkillDef.Equals(this.SkillDef)
                && m.Condition.Equals(this.Condition)
                && m.Effect.Equals(this.Effect)
                && m.Method.Equals(this.Method)
                && m.IsPrevented == this.IsPrevented
                && m.IsStarted == this.IsStarted
                && m.IsDead == this.IsDead;
        }

        // execute
		public bool CanStart(ModelVisitor mVisitor, RoutingVisitor visitor)
		{
            // A dead skill never starts, whatever its start condition says.
            return !this.IsDead && this.Condition_Start.CanInvoke(this, mVisitor, visitor, false);
		}

        public bool CanInvoke(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            return !this.IsDead && this.Condition.CanInvoke(this, mVisitor, visitor, false);
        }

        /// <summary>
        /// Each overload passes this skill's Method to the effect. It then reports the skill
        /// argument, not necessarily this instance, to the trap combo manager, and only after the
        /// effect has run.
        /// </summary>
        public void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine)
        {
            this.Effect.Invoke(skill, turnModel, context, stateMachine, this.Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }
        public void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine)
        {
            this.Effect.Invoke(skill, turnModel, stateMachine, this.Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }

        public void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills)
        {
            this.Effect.Invoke(skill, turnModel, stateMachine, allSkills, this.Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }

        public void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine)
        {
            this.Effect.Invoke(skill, targetSkill, turnModel, stateMachine, this.Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }
	}
}
