/*
 * Extends skill effects with versions that write each outcome to BattleRecords during a recorded
 * battle. Most overrides check turnModel.IsRecording first; when it is off, they call the base
 * Invoke and return, so an unrecorded battle behaves as the base effect. When it is on, they read
 * a DmgRegistry total or other model state before base.Invoke, read it again after, and record the
 * difference or the resulting data for the skill. Several choose what to record by comparing
 * skill.Region with turnModel.TurnRegion. Some classes only forward to the base or add nothing.
 */
#region
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
#endregion

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects {

    internal class Recordable_Heal : Heal {
        #region Constructors

        /// <summary>
        /// The param argument is ignored, and the base is built with its parameterless constructor.
        /// The same holds for the next few effects that declare no base call.
        /// </summary>
        public Recordable_Heal (string param = null) {}

        #endregion

        #region Methods

        /// <summary>
        /// Records the heal this skill added by reading a registry total before and after
        /// base.Invoke. For example, HEAL going from 120 to 150 records 30. On an undead turn the
        /// key is POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE instead, and the difference goes to
        /// SetSkillHealToPoisonValue.
        /// </summary>
        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            // IsUndeadTurn is read once, so the before and after reads always use the same
            // registry key.
            var isUndead = turnModel1.IsUndeadTurn;

            var oldValue =
                    isUndead ?
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE) :
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.HEAL);

            // 回復系は他の影響（補正など）を受けている可能性が高いためここで計算しておく
            base.Invoke (skill, turnModel1, stateMachine, method);

            // Only a skill of the acting side's region is recorded. For the other side the heal
            // still happens in base.Invoke, but nothing is written.
            if (skill.Region == turnModel1.TurnRegion) {
                var newValue =
                        isUndead ?
                                (int) turnModel1.DmgRegistry.Value (Models.DmgType.POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE) :
                                (int) turnModel1.DmgRegistry.Value (Models.DmgType.HEAL);

                var diff = newValue - oldValue;

                if (isUndead) {
                    if (Models.BattleRecords.Debugging) { }

                    turnModel1.BattleRecords.SetSkillHealToPoisonValue (skill, diff);
                }
                else {
                    if (Models.BattleRecords.Debugging) { }

                    turnModel1.BattleRecords.SetSkillHealValue (skill, diff);
                }
            }
            else {
                Utils.Essentials.STMath.RoundToInt (turnModel1.EffectToValue[skill.UqId + skill.IsPrimary]);

                if (Models.BattleRecords.Debugging && isUndead) { }

                // 対応すべき効果がないため渡すことなし
            }
        }
        #endregion
    }

    internal class Recordable_Drain : Drain {
        #region Constructors

        public Recordable_Drain (string param = null) {}

        #endregion

        #region Methods

        /// <summary>
        /// Drain damage is the change in DMG_BY_DRAIN_WITH_DRAGONSCALE across base.Invoke; for
        /// example, 40 before and 65 after gives 25.
        /// </summary>
        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            var oldValue = (int) turnModel1.DmgRegistry.Value (Models.DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE);

            base.Invoke (skill, turnModel1, stateMachine, method);

            var newValue = (int) turnModel1.DmgRegistry.Value (Models.DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE);

            var totalDiff = newValue - oldValue;

            if (Models.BattleRecords.Debugging) { }

            // The same difference is passed for both values of the record.
            turnModel1.BattleRecords.SetSkillDrainDamage (skill, totalDiff, totalDiff);
        }
        #endregion
    }

    internal class Recordable_Protection : Protection {
        #region Constructors

        public Recordable_Protection (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            // Protection is read after base.Invoke, so it reflects what this skill set.
            base.Invoke (skill, turnModel1, stateMachine, method);

            // While penetrating, the recorded protection is fixed at 1. Otherwise it is the value
            // the model reports for this skill.
            var protection = turnModel1.IsPenetrating ? 1 : turnModel1.GetProtectionOrCounterValue (skill);

            if (Models.BattleRecords.Debugging) { }

            turnModel1.BattleRecords.SetOpponentSkillProtectValue (skill, protection);
        }
        #endregion
    }

    internal class Recordable_Counter : Counter {
        #region Constructors

        public Recordable_Counter (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            // Snapshot of COUNTER_TOTAL, so that only this skill's share of the running total is
            // recorded.
            var oldTotal = (int) turnModel1.DmgRegistry.Value (Models.DmgType.COUNTER_TOTAL);

            base.Invoke (skill, turnModel1, stateMachine, method);

            // Penetration records 0 whatever the registry says. Otherwise, for example, 300 before
            // and 340 after gives 40.
            var damage = turnModel1.IsPenetrating ? 0 :
                         (int) turnModel1.DmgRegistry.Value (Models.DmgType.COUNTER_TOTAL) -
                         oldTotal;

            // Trap skills and plain counters go to separate record calls with the same damage
            // value.
            if (skill.IsTrap) {
                turnModel1.BattleRecords.SetOpponentSkillTrapDamage (skill, damage);

                if (Models.BattleRecords.Debugging) { }
            }
            else {
                turnModel1.BattleRecords.SetOpponentSkillCounterDamage (skill, damage);

                if (Models.BattleRecords.Debugging) { }
            }
        }
        #endregion
    }

    internal class Recordable_Burn : Burn {
        #region Constructors

        public Recordable_Burn (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            // Burn damage is the rise in SKILL_DMG across base.Invoke; for example, 500 before and
            // 560 after records 60.
            var oldTotal = (int) turnModel1.DmgRegistry.Value (Models.DmgType.SKILL_DMG);

            base.Invoke (skill, turnModel1, stateMachine, method);

            var damage = (int) turnModel1.DmgRegistry.Value (Models.DmgType.SKILL_DMG) - oldTotal;

            turnModel1.BattleRecords.SetSkillDamage (skill, damage);

            if (Models.BattleRecords.Debugging) { }
        }
        #endregion
    }

    internal class Recordable_Poison : Poison {
        #region Constructors

        public Recordable_Poison (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            // Unlike Recordable_Heal, this checks whether the opponent is undead. If so, the
            // poison counts as healing: it is measured in HEAL_BY_UNDEAD_POISON and recorded
            // through SetSkillPoisonToHealValue.
            var isUndead = turnModel1.IsUndeadOpponent;

            var oldValue =
                    isUndead ?
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.HEAL_BY_UNDEAD_POISON) :
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.POISON_WITH_DRAGONSCALE);

            base.Invoke (skill, turnModel1, stateMachine, method);

            var newValue =
                    isUndead ?
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.HEAL_BY_UNDEAD_POISON) :
                            (int) turnModel1.DmgRegistry.Value (Models.DmgType.POISON_WITH_DRAGONSCALE);

            // diff is this skill's share of the total; for example, 10 before and 18 after gives
            // 8.
            var diff = newValue - oldValue;

            if (isUndead) {
                if (Models.BattleRecords.Debugging) { }

                turnModel1.BattleRecords.SetSkillPoisonToHealValue (skill, diff);
            }
            else {
                if (Models.BattleRecords.Debugging) { }

                turnModel1.BattleRecords.SetSkillPoisonDamage (skill, diff);
            }
        }
        #endregion
    }

    internal class Recordable_Avoid : Avoid {
        #region Constructors

        public Recordable_Avoid (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill skill, Models.ModelVisitor turnModel, Models.TurnStateMachine stateMachine,
                                     List<ISkill>                     allSkills,
                                     ICalcMethod                      method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, allSkills, method);

                return;
            }

            // InvokedAvoidSkills is read after base.Invoke. When it is null nothing is recorded;
            // when it is empty, an empty id list is recorded.
            base.Invoke (skill, turnModel, stateMachine, allSkills, method);

            if (turnModel.InvokedAvoidSkills != null) {
                var ids = turnModel.InvokedAvoidSkills.Select (s => s.UqId).ToList();
                turnModel.BattleRecords.SetSkillAltEffectAvoid (skill, ids);

                if (Models.BattleRecords.Debugging) { }
            }
        }
        #endregion
    }

    internal class Recordable_ExpandHP : ExpandHP {
        #region Constructors

        public Recordable_ExpandHP (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill skill, Models.ModelVisitor turnModel, Models.TurnStateMachine stateMachine,
                                     ICalcMethod                      method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, method);

                return;
            }

            // Both values are taken before base.Invoke, so they use the total as it stood before
            // this effect. newHP is the increase over the current total: a rounded method value of
            // 1200 against a total of 1000 gives 200, and a rate of 0.2.
            var newHP = Utils.Essentials.STMath.RoundToInt (method.Value (turnModel)) -
                        (int) turnModel.DmgRegistry.Value (Models.DmgType.SELF_INCLEASED_TOTAL_HP);

            var rate = (float) newHP / (float) turnModel.DmgRegistry.Value (Models.DmgType.SELF_INCLEASED_TOTAL_HP);

            // base.Invoke runs only after the rate is computed, so the rate describes the change
            // and not the new total.
            base.Invoke (skill, turnModel, stateMachine, method);

            turnModel.BattleRecords.SetSkillAltEffectRate (skill, rate);

            if (Models.BattleRecords.Debugging) { }
        }
        #endregion
    }

    internal class Recordable_SkillParamChanger : SkillParamChanger {
        #region Constructors

        public Recordable_SkillParamChanger (string param = null) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     List<ISkill>            allSkills, ICalcMethod method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, allSkills, method);

                return;
            }

            // 値は変更前で計算する
            var value = skill.Method.Value (turnModel);

            base.Invoke (skill, turnModel, stateMachine, allSkills, method);

            // The value is recorded as a rate only for the acting side's skills. The other side's
            // skills still change in base.Invoke but are not recorded.
            if (skill.Region == turnModel.TurnRegion) {
                turnModel.BattleRecords.SetSkillAltEffectRate (skill, value);

                if (Models.BattleRecords.Debugging) { }
            }
            else {
                if (Models.BattleRecords.Debugging) { }
            }
        }
        #endregion
    }

    internal class Recordable_LockEntry : LockEntry {
        public Recordable_LockEntry (string param = null) {}

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {
            if (!turnModel1.IsRecording) {
                base.Invoke (skill, turnModel1, stateMachine, method);

                return;
            }

            var me = turnModel1.Deck_self;
            var backstage = me.BackStage.AllEntries;
            // The lock target is picked from the acting side's backstage entries before
            // base.Invoke, so it reflects the backstage as it was before the lock.
            var lockTarget = method.Value (turnModel1, backstage);
            base.Invoke (skill, turnModel1, stateMachine, method);

            turnModel1.BattleRecords.SetOpponentSkillLock (skill, lockTarget);

            if (Models.BattleRecords.Debugging) { }
        }
    }

    internal class Recordable_CellModifier : CellModifier {
        #region Constructors

        /// <summary>
        /// Unlike the effects above, these constructors pass param or the JSON fields on to the
        /// base.
        /// </summary>
        public Recordable_CellModifier (string param = null) : base (param) {}

        [JsonConstructor]
        public Recordable_CellModifier (List<Models.ICellFilter> filters, Common.Essentials.CellKind modifyTo)
                : base (filters, modifyTo) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, method);

                return;
            }

            base.Invoke (skill, turnModel, stateMachine, method);

            var registory = turnModel.CellModifyRegistroy;
            // Cell change results are looked up in the registry after base.Invoke, keyed by the
            // skill, so they include this skill's changes.
            var results = registory.GetInfo (skill);

            turnModel.BattleRecords.SetSkillAltEffectCellChange (skill, results);

            if (Models.BattleRecords.Debugging) { }
        }
        #endregion
    }

    // マーカー用。
    internal class Recordable_SkillExtention : SkillExtention {
        #region Constructors

        public Recordable_SkillExtention (string param = null) : base (param) {}
        #endregion
    }

    // マーカー用。
    internal class Recordable_StatusUp : SkillExtention {
        #region Constructors

        /// <summary>
        /// Derives from SkillExtention, like the class above, and adds nothing of its own.
        /// </summary>
        public Recordable_StatusUp (string param = null) : base (param) {}
        #endregion
    }

    internal class Recordable_Clock : Clock {
        /// <summary>
        /// Forwards to the base in both modes and records nothing.
        /// </summary>
        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {

            base.Invoke (skill, turnModel1, stateMachine, method);
        }
        #region Constructors

        public Recordable_Clock (Common.Interfaces.ISkillDef targetSkill, ClockType clockType, string paramstr) : base (
                targetSkill, clockType, paramstr) {}

        /// <summary>
        /// The JSON constructor takes the clock type first and the target second, the reverse of
        /// the other constructor. Both pass the values straight to the base.
        /// </summary>
        [JsonConstructor]
        public Recordable_Clock (ClockType                 clockType, Common.Interfaces.ISkillDef target, string param)
                : base (clockType, target, param) {}
        #endregion
    }

    internal class Recordable_Undead : Undead {
        #region Constructors

        public Recordable_Undead (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, method);

                return;
            }

            if (Models.BattleRecords.Debugging) { }

            // base.Invoke runs before the record, so Target holds the value the base effect ended
            // with.
            base.Invoke (skill, turnModel, stateMachine, method);

            // Only the acting side's own undead skill is recorded. For the other side, nothing is
            // written.
            if (skill.Region == turnModel.TurnRegion) {
                turnModel.BattleRecords.SetSkillUndead (skill, Target);
            }
        }
        #endregion
    }

    internal class Recordable_Penetrate : Penetrate {
        #region Constructors

        public Recordable_Penetrate (string param = null) : base (param) {}

        #endregion

        #region Methods

        // 記録しない方向で
        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel1,
                                     Models.TurnStateMachine stateMachine, ICalcMethod            method) {
            base.Invoke (skill, turnModel1, stateMachine, method);
        }
        #endregion
    }

    internal class Recordable_Summon : Summon {
        #region Constructors

        public Recordable_Summon (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, method);

                return;
            }

            // The list count before base.Invoke marks where this skill's summons begin.
            var idx = turnModel.SummonInfos.Count;

            base.Invoke (skill, turnModel, stateMachine, method);

            // Takes only the entries appended by base.Invoke; for example, 3 before and 5 after
            // gives GetRange(3, 2). This requires the base not to remove entries from the list.
            var summons = turnModel.SummonInfos.GetRange (idx, turnModel.SummonInfos.Count - idx);
            turnModel.BattleRecords.SetSkillSummon (skill, summons);
        }
        #endregion
    }

    internal class Recordable_Confusion : Confusion {
        #region Constructors

        public Recordable_Confusion (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {

            // Forwards to the base in both modes; nothing is recorded.
            base.Invoke (skill, turnModel, stateMachine, method);
        }
        #endregion
    }

    internal class Recordable_Curse : Curse {
        #region Constructors

        public Recordable_Curse (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            base.Invoke (skill, turnModel, stateMachine, method);
        }
        #endregion
    }

    internal class Recordable_ShiftCurse : ShiftCurse {
        #region Constructors

        public Recordable_ShiftCurse (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            // Here base.Invoke runs before the IsRecording check, so the effect happens in both
            // modes and only the recording depends on the flag.
            base.Invoke (skill, turnModel, stateMachine, method);

            if (turnModel.IsRecording) {
                var clonedCards = new List<string>();

                // Without an entry for this skill the list stays empty, and an empty list is still
                // recorded.
                if (turnModel.ShiftedCurseSkills != null && turnModel.ShiftedCurseSkills.ContainsKey (skill)) {
                    var skills = turnModel.ShiftedCurseSkills[skill];

                    foreach (var newSkill in skills) {
                        // Each shifted skill must carry a SpecificPicker method whose value is an
                        // IBattleCard. That card's UqId is collected, in the order of the shifted
                        // skills.
                        var picker = SkillUtils.GetMethod<SpecificPicker> (newSkill);
                        var card = picker.Value<Common.Interfaces.IBattleCard>();
                        clonedCards.Add (card.UqId);
                    }
                }

                turnModel.BattleRecords.SetSkillShiftCurse (skill, _target, clonedCards);
            }
        }
        #endregion
    }

    internal class Recordable_CompositeEffect : CompositeEffect {
        #region Constructors

        [JsonConstructor]
        public Recordable_CompositeEffect (Common.Interfaces.ISkillDef def, params ISkillEffect[] effects)
                : base (def, effects) {}
        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            // Forwards to the base; the effects it holds run through base.Invoke and do their own
            // recording, if any.
            base.Invoke (skill, turnModel, stateMachine, method);
        }

        #endregion
    }

    internal class Recordable_ChangeClockCount : ChangeClockCount {
        #region Constructors

        [JsonConstructor]
        public Recordable_ChangeClockCount (string param = null) : base (param) {}

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            if (!turnModel.IsRecording) {
                base.Invoke (skill, turnModel, stateMachine, method);

                return;
            }

            base.Invoke (skill, turnModel, stateMachine, method);

            // Recording happens only when the method is FetchSkills, since the target comes from
            // it. With any other method, the change applies but nothing is recorded.
            if (method is FetchSkills fetchSkills) {
                var plus = _turnCount;

                // The count is negated when the skill id contains HST; for example, a _turnCount
                // of 2 is recorded as -2.
                if (skill.Id.Contains ("HST")) {
                    plus *= - 1;
                }

                // These are the UqIds of the skills the base effect placed in ChangedClockCount.
                var data = turnModel.ChangedClockCount.Select (fetched => fetched.UqId).ToList();

                var target = (Common.Essentials.SkillTarget) fetchSkills.GetTarget();
                turnModel.BattleRecords.SetSkillChangeClockCount (skill, target, data, plus);
            }
        }
        #endregion
    }

    internal class Recordable_DragonScale : DragonScale {
        #region Constructors

        public Recordable_DragonScale (string param = null) : base (param) {}

        #endregion

        #region Methods

        public override void Invoke (ISkill                               skill, Models.ModelVisitor turnModel,
                                     Models.TurnStateMachine stateMachine,
                                     ICalcMethod             method) {
            base.Invoke (skill, turnModel, stateMachine, method);

            // Base runs in both modes; when recording, only the opponent's skills are recorded and
            // the acting side's are skipped.
            if (!turnModel.IsRecording) { return; }

            if (skill.Region == turnModel.TurnRegion) { return; }

            // The method value is clamped to the range 0 to 1; for example, 1.3 becomes 1 and -0.2
            // becomes 0.
            var protection = Utils.Essentials.STMath.Clamp (skill.Method.Value(), 0, 1f);

            turnModel.BattleRecords.SetOpponentSkillProtectValue (skill, protection);
        }
        #endregion
    }
}
