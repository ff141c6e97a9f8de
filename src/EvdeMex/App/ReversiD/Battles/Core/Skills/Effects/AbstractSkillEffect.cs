/*
 * Defines the effect objects that skills run. The base class funnels all its Invoke overloads into
 * one four-argument Invoke that does nothing. Alongside it are an effect that does nothing, one
 * that only logs, and a composite that runs its child effects in order. An effect that overrides
 * only the four-argument Invoke still answers every overload it leaves alone. Equality is by skill
 * id and bonus, and for the composite also by its children.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    /// <summary>
    /// スキル効果の基底
    /// What a skill does, made by SkillFactory from the effect name of its definition with the
    /// definition's parameters. The overloads fall back on the plain Invoke, which does nothing
    /// here; each effect overrides the ones it answers.
    /// </summary>
    public abstract class AbstractSkillEffect : ISkillEffect
    {
        protected AbstractSkillEffect(string param)
        {
            Param = param;
            // Bonus starts at 1 unless it is set afterwards.
            Bonus = 1f;
        }

        [JsonProperty] public string SkillUqId { get; set; }

        [JsonProperty] public float Bonus { get; set; }

        [JsonProperty] public string Param { get; protected set; }

        [JsonIgnore] public virtual SkillType Type { get { return SkillType.UNKNOWN; } }

        /// <summary>
        /// The context is dropped here; only an effect that overrides this overload sees it.
        /// </summary>
        public virtual void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method)
        {
            Invoke(skill, turnModel, stateMachine, method);
        }

        public virtual void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
        }

        /// <summary>
        /// The list of all skills is dropped here, the same fallback as the context overload.
        /// </summary>
        public virtual void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            Invoke(skill, turnModel, stateMachine, method);
        }

        /// <summary>
        /// The target skill is dropped as well. So CompositeEffect, which does not override this
        /// overload, still runs its children through its own four-argument Invoke.
        /// </summary>
        public virtual void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            Invoke(skill, turnModel, stateMachine, method);
        }

        /// <summary>
        /// The hash uses only the runtime type's full name, so every effect of one type has the
        /// same hash whatever its id or bonus.
        /// </summary>
        public override int GetHashCode()
        {
            return GetType().FullName.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as AbstractSkillEffect;
            // Two effects are equal when their SkillUqId and Bonus match. Param and the runtime
            // type are not compared.
            return other != null && other.SkillUqId == SkillUqId && other.Bonus == Bonus;
        }

        public override string ToString()
        {
            // Prints the type name and Param in brackets; a null Param prints as empty.
            return string.Format("[{0} {1}]", GetType().Name, Param);
        }
    }

    /// <summary>
    /// An effect that does nothing (a skill with no effect).
    /// </summary>
    public class NullSkillEffect : AbstractSkillEffect
    {
        public NullSkillEffect() : base(null) { }
        public NullSkillEffect(string param) : base(param) { }
    }

    /// <summary>
    /// An effect that does nothing but show: the skill is seen to fire.
    /// </summary>
    public class MockEffect : AbstractSkillEffect
    {
        public MockEffect() : base(null) { }
        public MockEffect(string param) : base(param) { }

        [JsonIgnore] public override SkillType Type { get { return SkillType.MOCK; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Logs a KPI entry with value 0 only when the skill is not running as a child of a
            // composite.
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 複合効果
    /// Several effects of one skill ("Buff&amp;Heal"), run in their order with the skill's
    /// method.
    /// </summary>
    public class CompositeEffect : AbstractSkillEffect
    {
        [JsonProperty] public readonly Common.Interfaces.ISkillDef _def;
        [JsonProperty] public readonly ISkillEffect[] _effects;

        [JsonConstructor]
        public CompositeEffect(Common.Interfaces.ISkillDef def, params ISkillEffect[] effects) : base(def == null ? null : def.ParamStr)
        {
            _def = def;
            // A null array becomes an empty one, so the Invoke loops run zero times.
            _effects = effects ?? new ISkillEffect[0];
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.COMPOSISION; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            foreach (var effect in _effects)
            {
                // Only this overload copies the composite's SkillUqId onto each child before
                // running it. The context and all-skills overloads pass the call on unchanged.
                effect.SkillUqId = SkillUqId;
                effect.Invoke(skill, turnModel, stateMachine, method);
            }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method)
        {
            foreach (var effect in _effects)
            {
                effect.Invoke(skill, turnModel, context, stateMachine, method);
            }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            foreach (var effect in _effects)
            {
                effect.Invoke(skill, turnModel, stateMachine, allSkills, method);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as CompositeEffect;
            // Needs base equality (id and bonus) and the children equal one by one in the same
            // order, so [A, B] and [B, A] differ.
            return other != null && base.Equals(obj) && System.Linq.Enumerable.SequenceEqual(other._effects, _effects);
        }

        public override int GetHashCode()
        {
            // Kept as the base hash, so it depends only on the type name.
            return base.GetHashCode();
        }
    }
}
