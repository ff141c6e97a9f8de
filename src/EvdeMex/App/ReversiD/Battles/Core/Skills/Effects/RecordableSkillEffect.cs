/*
 * Swaps a skill effect for a Recordable_ subclass of the same effect, chosen by reflection from
 * the effect's runtime type name, and returns the original effect whenever that swap cannot be
 * made. Clock and CompositeEffect instances are rebuilt from their own fields, and every other
 * type is rebuilt from its Param string. The subclasses declared here reuse the base constructors
 * and pass Invoke straight to the base.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    public static class RecordableSkillEffect
    {
        /// <summary>
        /// 渡された effect に対応する Recordable_ 版の effect を生成して返却する。
        /// 生成できない場合は元の effect をそのまま返却する。
        /// </summary>
        /// <param name="effect"></param>
        public static ISkillEffect GetRecordableSkillEffect (ISkillEffect effect)
        {
            var effectType = effect.GetType();
            var name = effectType.Name;
            try
            {
                // Only the short runtime name is appended; for example, Buff becomes
                // ...Effects.Recordable_Buff. Without an assembly name, Type.GetType searches only
                // the calling assembly and mscorlib, so an unmatched name yields null.
                var classFullName = $"EvdeMex.App.ReversiD.Battles.Core.Skills.Effects.Recordable_{name}";
                var classType = System.Type.GetType(classFullName);
                ISkillEffect instance = null;
                // The match is on the exact type name, so a subclass of Clock falls through to the
                // Param branch.
                if (name == nameof(Clock))
                {
                    var src = effect as Clock;
                    instance = System.Activator.CreateInstance(classType, new object[] 
                    { 
                        src.Target,
                        src.ClockType,
                        src.Param
                    }) as ISkillEffect;
                }
                else if (name == nameof(CompositeEffect))
                {
                    var src = effect as CompositeEffect;
                    instance = System.Activator.CreateInstance(
                        classType, 
                        new object[] 
                        {
                            src._def,
                            src._effects,
                        }) as ISkillEffect;
                }
                else
                {
                    // This needs a constructor taking one argument, such as
                    // Recordable_Buff(string).
                    instance = System.Activator.CreateInstance(classType, new object[] { effect.Param }) as ISkillEffect;
                }

                // The as-cast gives null when the created type is not an ISkillEffect; throwing
                // sends that case to the same fallback.
                if(instance == null)
                {
                    throw new System.Exception($"failed create RecordableSkillEffect with {name}");
                }

                return instance;
            }
            catch(System.Exception)
            {
            }

            // Any failure, such as an unknown name or no matching constructor, returns the input
            // unchanged, and the caller cannot tell that no swap happened.
            return effect;
        }

    }

    class Recordable_MockEffect : MockEffect
    {
        /// <summary>
        /// The param is discarded, and MockEffect's parameterless constructor runs.
        /// </summary>
        public Recordable_MockEffect(string param = null)
        {
        }
    }

    class Recordable_Buff : Buff
    {
        public Recordable_Buff(string param = null) : base(param)
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Recordable_Buff(Common.Essentials.SkillRange range, Common.Essentials.Tribe tribe, float mlt_max_fx) : base(range, tribe, mlt_max_fx)
        {
        }

        /// <summary>
        /// This only forwards to Buff.Invoke, so the behaviour matches the base.
        /// </summary>
        public override void Invoke(ISkill skill, Battles.Core.Models.ModelVisitor turnModel, Battles.Core.Models.TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_DeBuff: DeBuff
    {
        public Recordable_DeBuff(string param = null) : base(param)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public Recordable_DeBuff(Common.Essentials.SkillRange range, Common.Essentials.Tribe tribe, FilterBySymbol filter) : base(range, tribe, filter)
        {
        }

        public override void Invoke(ISkill skill, Battles.Core.Models.ModelVisitor turnModel, Battles.Core.Models.TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }
}
