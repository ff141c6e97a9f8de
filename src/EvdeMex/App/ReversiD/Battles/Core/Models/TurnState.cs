using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターン状態
    /// One step of a turn (a draw, the piece put, a flip, an attack, a kind of skill...). Skills
    /// are born in a state (CreatingSkill: the definitions waiting to become skills there), fire
    /// in the states their definition names (InvokingSkills) and die in another (KillingSkills).
    /// A turn is a walk from a begin state to an end state along the children: after a state
    /// runs, the walk goes to the first child that is unconditional or whose HasToBeExec is true
    /// (so the conditional steps with nothing to do are skipped). Each state that runs adds its
    /// presentation to the presentation visitor.
    /// </summary>
    public abstract class TurnState
    {
        /// <summary>
        /// A walk stops after this many steps, whatever the graph's loops do.
        /// </summary>
        public const int MAX_STEPS = 2000;

        protected TurnState(string name, string description)
        {
            Name = name;
            Description = description;
            Children = new List<TurnState>();
            Children_Conditional = new List<TurnState>();
            Children_UnConditional = new List<TurnState>();
            InvokingSkills = new List<ISkill>();
            KillingSkills = new List<ISkill>();
            CreatingSkill = new List<ISkillDef>();
        }

        [JsonProperty] public string Name { get; protected set; }

        [JsonIgnore] public string Description { get; protected set; }

        [JsonIgnore] public bool IsConditional { get; protected set; }

        [JsonIgnore] public List<TurnState> Children { get; protected set; }

        [JsonIgnore] public List<TurnState> Children_Conditional { get; internal set; }

        [JsonIgnore] public List<TurnState> Children_UnConditional { get; internal set; }

        /// <summary>
        /// The skills that fire in this state.
        /// </summary>
        [JsonProperty] public List<ISkill> InvokingSkills { get; protected set; }

        /// <summary>
        /// The skills that die in this state.
        /// </summary>
        [JsonProperty] public List<ISkill> KillingSkills { get; protected set; }

        /// <summary>
        /// The definitions of the skills born in this state.
        /// </summary>
        [JsonProperty] public List<ISkillDef> CreatingSkill { get; protected set; }

        public void AddChild(TurnState child)
        {
            if (!Children.Contains(child))
            {
                Children.Add(child);
            }
        }

        public void RegisterSkill(ISkillDef def)
        {
            if (def == null)
            {
                return;
            }
            CreatingSkill.Add(def);
        }

        /// <summary>
        /// countMode: the skill counts as one more of this state's (false for skills added by
        /// another skill, like a summon); a skill is held once either way.
        /// </summary>
        public void RegisterInvokingSkill(ISkill skill, bool countMode = true)
        {
            if (skill == null || InvokingSkills.Contains(skill))
            {
                return;
            }
            InvokingSkills.Add(skill);
        }

        public void RegisterKillingSkill(ISkill skill)
        {
            if (skill == null || KillingSkills.Contains(skill))
            {
                return;
            }
            KillingSkills.Add(skill);
        }

        /// <summary>
        /// A counter for both the normal attack and the skills fires in 5D and in 7D.
        /// </summary>
        public static void RegisterBothCounter(TurnStateMachine tsm, ISkill skill)
        {
            tsm.GetState("5D").RegisterInvokingSkill(skill, false);
            tsm.GetState("7D").RegisterInvokingSkill(skill, false);
        }

        /// <summary>
        /// A skill that lives a number of turns gets a watcher skill, counted down in 10B, which
        /// kills it when its time is out.
        /// </summary>
        public static void CreateLifeTimeSkillIfNeed(ISkill skill, TurnStateMachine tsm, ModelVisitor mVisitor)
        {
            var lifeTimeDef = skill == null ? null : skill.SkillDef as LifeTimeClockDef;
            if (lifeTimeDef == null)
            {
                return;
            }
            var watcherDef = lifeTimeDef.CreateWatcher();
            var watcher = SkillFactory.Create(watcherDef);
            if (mVisitor != null && mVisitor.TrapComboStatusManager != null)
            {
                mVisitor.TrapComboStatusManager.Register(watcher);
            }
            watcherDef.InvokeTiming.ForEach(state => tsm.GetState(state).RegisterInvokingSkill(watcher, false));
            tsm.AllSkills.Add(watcher);
        }

        /// <summary>
        /// Makes the skills of the definitions born here, for region: each is registered in the
        /// states where it fires and the state where it dies, and with the state machine's skills.
        /// The primary one becomes the skill placed this turn.
        /// </summary>
        public List<ISkill> CreateSkillThenRegisterInvokeAndRemove(ModelVisitor mVisitor, TurnStateMachine tsm, Region region)
        {
            var created = new List<ISkill>();
            var defs = CreatingSkill.ToList();
            CreatingSkill.Clear();
            foreach (var d in defs)
            {
                var def = d;
                if (def == null || def is NullSkillDef || def.Id == "NullSkillDef")
                {
                    continue;
                }
                if (def.Region == Region.UNKNOWN)
                {
                    def.Region = region;
                }
                var skill = SkillFactory.Create(def);
                if (skill is NullSkill)
                {
                    continue;
                }
                if (mVisitor != null && mVisitor.TrapComboStatusManager != null)
                {
                    mVisitor.TrapComboStatusManager.Register(skill);
                }
                if (SkillUtils.IsBothCounter(skill))
                {
                    RegisterBothCounter(tsm, skill);
                }
                else
                {
                    def.InvokeTiming
                       .Where(name => !string.IsNullOrEmpty(name))
                       .ToList()
                       .ForEach(name => tsm.GetState(name.Trim()).RegisterInvokingSkill(skill));
                }
                if (!def.Keep && !string.IsNullOrEmpty(def.LifeTime_End))
                {
                    tsm.GetState(def.LifeTime_End.Trim()).RegisterKillingSkill(skill);
                }
                tsm.AllSkills.Add(skill);
                CreateLifeTimeSkillIfNeed(skill, tsm, mVisitor);
                if (mVisitor != null && def.IsPrimary && def.HasLocation)
                {
                    // The placed skill fires at 4C, as a summoned one does; its effect comes where
                    // its definition says.
                    tsm.GetState("4C").RegisterInvokingSkill(skill, false);
                    mVisitor.PlacedSkill = skill;
                }
                created.Add(skill);
            }
            return created;
        }

        /// <summary>
        /// The live skills of region here that play the part given.
        /// </summary>
        protected List<ISkill> GetSkill(Region region, SkillVerificationType type)
        {
            return InvokingSkills.Where(skill => !skill.IsDead && skill.Region == region && SkillUtils.SkillVerification(skill, type)).ToList();
        }

        /// <summary>
        /// The live skills here that can fire now.
        /// </summary>
        protected List<ISkill> GetInvokableSkills(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return InvokingSkills.Where(skill => !skill.IsDead && skill.CanInvoke(mVisitor, visitor)).ToList();
        }

        /// <summary>
        /// A conditional state runs when one of its skills can fire.
        /// </summary>
        internal virtual bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return InvokingSkills.Any(skill => !skill.IsDead && skill.CanInvoke(mVisitor, visitor));
        }

        internal virtual void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
        }

        /// <summary>
        /// Invokes the skills in turn; each counts as fired this turn.
        /// </summary>
        protected static void InvokeAll(List<ISkill> skills, RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            if (skills == null)
            {
                return;
            }
            skills.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsStarted = true;
                if (!visitor.Invoked_AllSkills.Contains(skill))
                {
                    visitor.Invoked_AllSkills.Add(skill);
                }
            });
        }

        /// <summary>
        /// The walk from this state to the visitor's end state.
        /// </summary>
        public void Traverse(RoutingVisitor visitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            var stateMachine = visitor.StateMachine;
            TurnState current = this;
            var steps = 0;
            while (current != null && steps++ < MAX_STEPS)
            {
                current.Exec(visitor, mVisitor, stateMachine, presentation, pFactory);
                if (pVisitor != null && presentation != null)
                {
                    pVisitor.AddPresentation(current.Name,
                        presentation.Presentation(current, visitor, mVisitor, pVisitor, stateMachine),
                        mVisitor.TurnCount, visitor);
                }
                if (current.Name == visitor.End || visitor.QuitTraverse)
                {
                    break;
                }
                current = current.Next(visitor, mVisitor);
            }
        }

        /// <summary>
        /// The first child that is unconditional or has to run. When none does, the walk passes
        /// through the last child without running it.
        /// </summary>
        internal TurnState Next(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            TurnState through = this;
            for (var depth = 0; depth < MAX_STEPS && through != null; depth++)
            {
                if (through.Children.Count == 0)
                {
                    return null;
                }
                foreach (var child in through.Children)
                {
                    if (!child.IsConditional || child.Name == visitor.End || child.HasToBeExec(visitor, mVisitor))
                    {
                        return child;
                    }
                }
                through = through.Children.Last();
                if (through == this)
                {
                    return null;
                }
            }
            return null;
        }

        public abstract TurnState Clone();

        /// <summary>
        /// Copies the skills and definitions of this state into a fresh state of the same kind;
        /// the children are rebuilt by the state machine.
        /// </summary>
        protected TurnState CloneInternal(TurnState other)
        {
            other.InvokingSkills = InvokingSkills.Select(skill => skill.Clone()).ToList();
            other.KillingSkills = KillingSkills.Select(skill => skill.Clone()).ToList();
            other.CreatingSkill = CreatingSkill.Select(def => def.Clone()).ToList();
            return other;
        }

        /// <summary>
        /// Points the skills of this state at the machine's skill instances (by uqid and kind),
        /// and their cards at the battle's cards.
        /// </summary>
        public void FixReference(IEnumerable<IBattleCard> allCards, IEnumerable<ISkill> allSkills)
        {
            var skills = allSkills.ToList();
            Func<ISkill, ISkill> fix = skill =>
            {
                var found = skills.FirstOrDefault(s => s.UqId == skill.UqId && s.IsPrimary == skill.IsPrimary && s.SkillDef != null && skill.SkillDef != null && s.SkillDef.GetType() == skill.SkillDef.GetType());
                if (found != null)
                {
                    return found;
                }
                skill.FixReference(allCards, skills);
                return skill;
            };
            InvokingSkills = InvokingSkills.Select(fix).ToList();
            KillingSkills = KillingSkills.Select(fix).ToList();
        }

        public override string ToString()
        {
            return string.Format("[TurnState {0} {1}]", Name, Description);
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as TurnState;
            if (other == null)
            {
                return false;
            }
            return other.Name == Name
                && other.InvokingSkills.SequenceEqual(InvokingSkills)
                && other.KillingSkills.SequenceEqual(KillingSkills)
                && other.CreatingSkill.SequenceEqual(CreatingSkill);
        }
    }
}
