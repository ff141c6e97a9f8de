/*
 * Defines the concrete skill effects that act on one battle turn. Most effects take a number or a
 * selection from an ICalcMethod, or from the skill's own Method, and apply it through the
 * ModelVisitor turn model. They then add a KPI log entry, but only when the skill is not being run
 * as a child of a composite skill. SkillExtention and StatusUp only hold values parsed from a JSON
 * parameter string and do not override Invoke here. Every Equals first requires base equality,
 * then the same subclass and Type; StatusUp also compares Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using SimpleJSON;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    public class Drain : AbstractSkillEffect
    {
        public Drain() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get { return SkillType.DRAIN;} }

        /// <summary>
        /// The amount is the method's value scaled by the skill's total enhancement. For example, a
        /// value of 100 with an enhancement of 1.5 gives 150. The context chooses between damaging
        /// the opponent and healing self, and any other context applies nothing.
        /// </summary>
        public override void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method)
        {
            float enhance = turnModel.EnhanceValues.GetEnhanceTotal(skill);
            float effectValue = method.Value(turnModel) * enhance;

            if (context == SkillValueContext.DRAIN_DMG)
                turnModel.DrainDMGToOpponent(skill, effectValue);
            else if (context == SkillValueContext.DRAIN_HEAL)
                turnModel.DrainHealToSelf(skill, effectValue);

            // Only the damage side is logged, at double the amount, so the example logs 300; a
            // heal context adds no KPI entry.
            if (context == SkillValueContext.DRAIN_DMG && !turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, effectValue * 2);
        }

        /// <summary>
        /// Hashing defers to the base, which keeps it consistent with Equals, since equal effects
        /// must already be base-equal.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Drain;
   
            // The as-cast yields null for any other subclass, so base equality alone never makes
            // two different effect kinds equal.
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class Protection : AbstractSkillEffect
    {
        public Protection() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.PROTECTION;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            turnModel.AddProtectionToOpponent(skill);

            // A protection tied to the FlippedSelf condition is queued for lazy removal; without
            // that condition it stays registered.
            if ((skill.GetCondition<FlippedSelf>()) != null)
                turnModel.RegisterAsLazyRemoving(skill);

            // Protection has no amount, so 0 is logged.
            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Protection;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class Counter : AbstractSkillEffect
    {
        public Counter() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.COUNTER;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The counter amount comes from the skill's own Method with no turn model, not from
            // the method argument. The counter is always queued for lazy removal.
            turnModel.AddCounterDMGToSelf(skill, skill.Method.Value());
            turnModel.RegisterAsLazyRemoving(skill);

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Counter;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class Burn : AbstractSkillEffect
    {
        public Burn() : base(null) { }

        /// <summary>
        /// Burn reports DAMAGE as its type rather than a type of its own.
        /// </summary>
        [JsonIgnore]
        public override SkillType Type { get { return SkillType.DAMAGE; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Unlike Drain and Poison, the damage is not multiplied by the enhancement total, and
            // the raw value is also what gets logged.
            var dmg = method.Value(turnModel);

            turnModel.AddDMGToOpponent(skill, dmg);

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, dmg);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Burn;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class Poison : AbstractSkillEffect
    {
        public Poison() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get { return SkillType.POISON; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The poison amount is the method value times the enhancement total, so 40 with an
            // enhancement of 1.25 poisons for 50.
            var enhance = turnModel.EnhanceValues.GetEnhanceTotal(skill);

            var effectValue = method.Value(turnModel) * enhance;

            turnModel.PoisonToOpponent(skill, effectValue);

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, effectValue);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Poison;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class Avoid : AbstractSkillEffect 
    {
        public Avoid() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get { return SkillType.AVOID;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            // The list is created on first use so that the concatenation below always has a
            // source.
            if (turnModel.InvokedAvoidSkills == null)
                turnModel.InvokedAvoidSkills = new List<ISkill>();

            // Skills carrying a composite UqId postfix are removed before selection. This filtered
            // list is also the one searched for clock watchers, so those skills can never be
            // picked or marked dead here.
            allSkills = allSkills.Where(s => !s.HasCompositeSkillUqIDPostfix()).ToList();

            var invokingSkills = method.Value(turnModel, skill, allSkills);

            if (invokingSkills == null || invokingSkills.Count == 0) return;

            var usingMethod = method as FetchSkills;

            // Only a FetchSkills method exposes the SkillFilter that decides what avoiding means.
            // With any other method, selected skills are left untouched and nothing is recorded.
            if (usingMethod == null) return;

            var skillFilter = usingMethod.SkillFilter;

            invokingSkills.ForEach(s => 
            {
                // Combo and skill targets are prevented, and the flag passed depends on whether
                // the avoiding skill is kept.
                if (skillFilter.IsCombo || skillFilter.IsSkill)
                    s.Privent(!skill.IsKeep);

                // IsDead is assigned, not only set, so for filters other than poison, trap or heal
                // a target's dead flag becomes false.
                s.IsDead = skillFilter.IsPoison || skillFilter.IsTrap || skillFilter.IsHeal;

                // A lifetime-clock skill also takes down every clock-watcher skill that shares its
                // UqId.
                if (s.IsLifeTimeClockSkill())
                    allSkills.FindAll(x => x.SkillDef.IsClockWatcher() && x.UqId == s.UqId).ForEach(x => x.IsDead = true);

                if (s.IsTrap) turnModel.TrapComboStatusManager.AvoidTrap(s);
            });

            // New avoided skills are appended, so entries from earlier avoid invocations in the
            // same model are kept.
            turnModel.InvokedAvoidSkills = turnModel.InvokedAvoidSkills.Concat(invokingSkills).ToList();

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as Avoid;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class ExpandHP : AbstractSkillEffect
    {
        public ExpandHP() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.EXPAND_HP;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The expansion is the rounded target HP minus what has already been added. For
            // example, a value of 120.4 rounds to 120, and with 100 already added this sets 20. If
            // more has already been added than the target, the result is negative.
            var expandAmount = method.Value(turnModel).RoundToInt() - (int)turnModel.DmgRegistry.Value(DmgType.SELF_INCLEASED_TOTAL_HP);

            turnModel.SetHpExpand(skill, expandAmount);

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, expandAmount);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as ExpandHP;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class SkillParamChanger : AbstractSkillEffect
    {
        public SkillParamChanger() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.PARAM_CHANGE;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            // The value comes from the skill's own Method rather than the method argument. The
            // same value is then set as the enhancement of every skill in allSkills.
            var dmg = skill.Method.Value(turnModel);

            allSkills.ForEach(targetSkill => turnModel.SetEnhance(targetSkill, dmg));

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, dmg);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as SkillParamChanger;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class LockEntry : AbstractSkillEffect
    {
        public LockEntry() : base(null) { }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.LOCK_BS;} }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The card is chosen from the backstage entries of the player's own deck and then
            // forced as the selected card.
            var deck = turnModel.Deck_self;

            var cards = deck.BackStage.AllEntries;

            var card = method.Value(turnModel, cards);

            deck.BackStage.ForceSelectCard(card);

            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as LockEntry;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class CellModifier : AbstractSkillEffect
    {
        /// <summary>
        /// This is the cell kind that chosen cells are turned into. It stays null when the effect
        /// was built without a parameter.
        /// </summary>
        [JsonProperty]
        protected readonly CellKind _modifyTo;

        /// <summary>
        /// With a null param, both Filters and _modifyTo stay null, and Invoke then returns at
        /// once.
        /// </summary>
        public CellModifier(string param = null) : base(param) 
        {
            if (param == null) return;

            Filters = Battles.Core.Models.CellFilterFactory.Create(param);

            var jsonNode = JSON.Parse(param);

            var cellVar = jsonNode["var"];

            // A missing var block or missing cell_to both fall back to the kind named "empty".
            _modifyTo = new CellKind(cellVar == null ? "empty" : cellVar["cell_to"] == null ? "empty" : cellVar["cell_to"].Value);
        }

        /// <summary>
        /// Newtonsoft uses this constructor when deserializing, restoring filters and target kind
        /// directly instead of reparsing JSON.
        /// </summary>
        [JsonConstructor]
        public CellModifier(List<ICellFilter> filters, CellKind modifyTo) : base(null)
        {
            Filters = filters;
            _modifyTo = modifyTo;
        }

        public List<ICellFilter> Filters { get; private set; }

        /// <summary>
        /// When the target kind is null, empty or any, every cell passes. Otherwise only empty
        /// cells that do not already match the target kind for the skill's region are kept.
        /// </summary>
        public IEnumerable<ICell> PreFilter(IEnumerable<ICell> cells, Region skillRegion)
        {
            return (_modifyTo == null || _modifyTo.IsEmpty || _modifyTo.IsAny) ? cells : 
                    cells.Where(cell => cell.IsEmpty && !cell.IsMatch(_modifyTo, skillRegion));
        }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.CELL_MODIFY;} }
 
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (Filters == null) return;

            var registory = turnModel.CellModifyRegistroy;

            // The candidates are board cells that pass PreFilter, minus any cell the registry
            // already holds, so a cell is never registered twice through this path.
            var candidateCells = PreFilter(turnModel.Board.AllCells, skill.Region)
                // remove already modified cells
                .Where(cell => !registory.ContainsCell(cell)).ToList();

            // The same seed drives both the cell selection and GetFinalCellKind, so a given skill
            // resolves the same cells and kinds for that seed.
            var seed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
                                
            var modifiedCells = method.Value(candidateCells, Filters, skill.Location, skill.Region, seed);

            // reserve update registory to changing cell kind
            modifiedCells.ToList().ForEach(cell =>
            {
                // Null cells and a missing target kind are skipped rather than raising an error.
                if (cell == null) return;
                if (_modifyTo == null) return;

                var finalCellKind = _modifyTo.GetFinalCellKind(cell, skill.Region, seed);
                if (finalCellKind == null) return;
                
                // Self-only kinds apply to the skill's region and enemy-only kinds to the opposite
                // region; everything else applies to both.
                var region = finalCellKind.IsSelfOnly ? 
                                skill.Region :
                                finalCellKind.IsEnemyOnly  ?  
                                skill.Region.InvertRegion() :
                                Region.BOTH;

                // Tribe-like kinds register their tribe, and special cells register their special
                // type. A plain empty kind registers a reset, and any other kind registers
                // nothing.
                if (finalCellKind.IsCharaBuff || finalCellKind.IsGod || finalCellKind.IsDemon || finalCellKind.IsDragon)
                    registory.RegisterModification(skill, cell, finalCellKind.Tribe, region);
                else if (finalCellKind.IsDmgA || finalCellKind.IsDmgB || finalCellKind.IsHeal || finalCellKind.IsSAvoid || finalCellKind.IsQuestion)
                    registory.RegisterModification(skill, cell, finalCellKind.SpecialCellType, region);
                else if (finalCellKind.IsEmpty)
                    registory.RegisterModification(skill, cell);
            });
            
            // Cell modification logs 0, because the number of cells changed is not recorded.
            if (!turnModel.IsInvokedCompositeChild(skill))
                turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as CellModifier;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class SkillExtention : AbstractSkillEffect
    {
        public SkillExtention(string param = null) : base(param) 
        {
            if (param == null) return;

            var obj = JSON.Parse(param);

            var effect = obj["param"];
            if (effect != null)
            {
                // The per entry is a percentage turned into a fraction and rounded to two places,
                // so 25 becomes 0.25 and 12.345 becomes 0.12. Without a param block, Value keeps
                // its default of 0.
                Value = effect["per"] == null ? 0 : (float)Math.Round(effect["per"].AsFloat * .01f, 2);
            }

            var variable = obj["var"];
            if (variable != null)
            {
                // A missing target_tribe gives Neutral, while a missing var block leaves Tribe at
                // its enum default.
                Tribe = variable["target_tribe"] == null ? Tribe.Neutral : 
                    ((JSONNode)variable["target_tribe"].Value).ToEnum<Tribe>();
            }
        }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.EXTENTION;} }
        public Tribe Tribe { get; private set; }
        public float Value { get; private set; }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as SkillExtention;
   
            return effect == null ? false : effect.Type == this.Type;
        }
    }

    public class StatusUp : AbstractSkillEffect
    {
        public StatusUp(string param = null) : base(param)
        {
            if (param == null) return;

            // The amount is read from the absl entry of param as an int, with 0 passed as the
            // fallback argument. A null param leaves Value at 0.
            Value = SkillParamParser.Parse<int>("absl", param, 0, null);
        }

        [JsonIgnore]
        public override SkillType Type { get{ return SkillType.STATUSUP;} }
        public int Value { get; private set; }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
                return false;

            var effect = obj as StatusUp;
   
            // Unlike the other effects, StatusUp also compares Value, so two status-up effects
            // with different amounts are not equal. GetHashCode still ignores Value, which is
            // allowed because equal objects still hash alike.
            return effect == null ? false : effect.Type == this.Type && effect.Value == this.Value;
        }
    }
}
