/*
 * Skill effects that act when a skill fires. Each class reads its options either from the skill's
 * JSON parameter string or, through its JSON constructor, from serialized fields. Its Invoke then
 * turns the skill's calculated value into changes on the turn model (buffs, curses, confusion,
 * undead and penetrate states, dragon scale, summons) or on other skills through the state machine
 * (shifted curses and clocks). Whether it is the skill's side's turn, found by comparing
 * skill.Region with turnModel.TurnRegion, picks the side each effect works on. Most effects end by
 * writing the skill to the KPI log, but only when it is not running as a child of a composite
 * skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    /// <summary>
    /// バフ
    /// Raises the attack of the piece put (PLACED) or of the cards of the skill's side in the
    /// backstage (BACKSTAGE, those of a tribe when given), up to mlt_max_fx times when set.
    /// </summary>
    public class Buff : AbstractSkillEffect
    {
        [JsonProperty] protected SkillRange _range;
        [JsonProperty] private Tribe _tribe;
        [JsonProperty] private float _mltMaxFx;

        /// <summary>
        /// Without a parameter the defaults are PLACED, every tribe and no cap (0). With a
        /// parameter, any key that is missing falls back to the same default.
        /// </summary>
        public Buff(string param = null) : base(param)
        {
            _range = SkillRange.PLACED;
            _tribe = Tribe.ALL;
            if (param == null) return;
            var node = SimpleJSON.JSON.Parse(param);
            _range = SkillParamParser.Parse<SkillRange>("range", node, SkillRange.PLACED);
            _tribe = SkillParamParser.Parse<Tribe>("tribe", node, Tribe.ALL);
            _mltMaxFx = SkillParamParser.Parse<float>("mlt_max_fx", node, 0f);
        }

        /// <summary>
        /// Used on deserialization. The base gets no parameter string, so every option comes from
        /// these arguments.
        /// </summary>
        [JsonConstructor]
        public Buff(SkillRange range, Tribe tribe, float mlt_max_fx) : base(null)
        {
            _range = range;
            _tribe = tribe;
            _mltMaxFx = mlt_max_fx;
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.BUFF; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The amount is the method's value times Bonus, capped at mlt_max_fx only when that
            // cap is positive. A value of 3 with Bonus 2 gives 6; a cap of 5 lowers it to 5, and a
            // cap of 0 leaves it at 6.
            var value = method.Value(turnModel) * Bonus;
            if (_mltMaxFx > 0)
            {
                value = STMath.Min(value, _mltMaxFx);
            }
            if (_range == SkillRange.BACKSTAGE)
            {
                // Backstage buffs always go to the skill's own side. That is Deck_self on its own
                // turn and Deck_opponent, as seen from the acting side, on the other side's turn.
                var deck = skill.Region == turnModel.TurnRegion ? turnModel.Deck_self : turnModel.Deck_opponent;
                if (deck != null)
                {
                    // Every backstage card of the tribe, or every card for Tribe.ALL, gets the
                    // same value. The list is built before any buff is registered.
                    deck.BackStage.AllEntries
                        .Where(c => _tribe == Tribe.ALL || c.Tribe == _tribe)
                        .ToList()
                        .ForEach(c => turnModel.RegisterBuff(c.UqId, skill, value, skill.IsKeep));
                }
            }
            else if (turnModel.Card != null && skill.Region == turnModel.TurnRegion)
            {
                // A placed-piece buff applies only on the skill's side's turn and only when a card
                // was placed. On the other side's turn nothing is registered, but the KPI log
                // still runs.
                turnModel.RegisterBuff(turnModel.Card.UqId, skill, value, skill.IsKeep);
                turnModel.RegisterPlacedPieceBuffDebbuff();
            }
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 呪い
    /// The side that did not set the curse takes its damage on each of its turns while it lives.
    /// </summary>
    public class Curse : AbstractSkillEffect
    {
        public Curse(string param = null) : base(param) { }

        [JsonIgnore] public override SkillType Type { get { return SkillType.CURSE; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // A curse does nothing on its setter's turn. It registers damage only on the other
            // side's turns.
            if (skill.Region == turnModel.TurnRegion)
            {
                return;
            }
            // Damage is rounded to an int after Bonus: a value of 1.2 with Bonus 2 gives 2.4, so
            // 2.
            var dmg = STMath.RoundToInt(method.Value(turnModel) * Bonus);
            // When no card was placed this turn, the curse is registered against an empty card id.
            var cardUqId = turnModel.Card == null ? string.Empty : turnModel.Card.UqId;
            turnModel.RegisterCurse(skill.UqId, cardUqId, dmg, turnModel.IsSimulation);
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, dmg);
            }
        }
    }

    /// <summary>
    /// 呪い移し
    /// The curses on the skill's side are moved to the other side: they die here and their
    /// damage falls on the other side this turn.
    /// </summary>
    public class ShiftCurse : AbstractSkillEffect
    {
        [JsonProperty] protected SkillTarget _target;

        /// <summary>
        /// ENEMY is the target when there is no parameter or no target key.
        /// </summary>
        public ShiftCurse(string param = null) : base(param)
        {
            _target = SkillTarget.ENEMY;
            if (param == null) return;
            _target = SkillParamParser.Parse<SkillTarget>("target", SimpleJSON.JSON.Parse(param), SkillTarget.ENEMY);
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.SHIFT_CURSE; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Takes the live curses set by the other side, which are the ones that hurt the
            // skill's side. The list is built before they are killed below.
            var curses = stateMachine.AllSkills
                .Where(s => !s.IsDead && s.Type == SkillType.CURSE && s.Region != skill.Region)
                .ToList();
            if (curses.Count == 0)
            {
                return;
            }
            // The map is created on first use. Each shifting skill's entry holds the curses it
            // took, and a later run of the same skill overwrites that entry.
            if (turnModel.ShiftedCurseSkills == null)
            {
                turnModel.ShiftedCurseSkills = new Dictionary<ISkill, List<ISkill>>();
            }
            turnModel.ShiftedCurseSkills[skill] = curses;
            // Each curse's value is rounded on its own, without Bonus, before summing. Two curses
            // of 1.4 give 1 + 1 = 2, not 3.
            var dmg = curses.Sum(c => STMath.RoundToInt(c.Method.Value(turnModel)));
            // The curses die whoever's turn it is, so they no longer fire on the skill's side.
            curses.ForEach(c => c.IsDead = true);
            // Their damage goes to the opponent only when the skill's side is taking its turn.
            if (skill.Region == turnModel.TurnRegion)
            {
                turnModel.AddDMGToOpponent(skill, dmg);
            }
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, dmg);
            }
        }
    }

    /// <summary>
    /// 混乱
    /// A card of the other side's backstage is confused for "turn" turns (1 when not given): it
    /// lands on a cell drawn at random, not where its owner chooses.
    /// </summary>
    public class Confusion : AbstractSkillEffect
    {
        [JsonProperty] private int _turns;

        public Confusion(string param = null) : base(param)
        {
            // One turn when there is no parameter or no turn key.
            _turns = 1;
            if (param == null) return;
            _turns = SkillParamParser.Parse<int>("turn", SimpleJSON.JSON.Parse(param), 1);
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.CONFUSION; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The victim deck is the other side's: Deck_opponent on the skill's side's turn,
            // Deck_self otherwise.
            var deck = skill.Region == turnModel.TurnRegion ? turnModel.Deck_opponent : turnModel.Deck_self;
            if (deck == null || turnModel.ConfusionRegistry == null)
            {
                return;
            }
            // Cards already confused are skipped, so no card is confused twice. When none are
            // left, nothing is registered or logged.
            var entries = deck.BackStage.AllEntries.Where(c => !turnModel.ConfusionRegistry.IsConfusing(c)).ToList();
            if (entries.Count == 0)
            {
                return;
            }
            var seed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            // Masking with 0x7fffffff clears the sign bit so the index is never negative. A seed
            // of 10 over 3 cards picks index 1.
            var card = entries[(seed.Seed & 0x7fffffff) % entries.Count];
            turnModel.ConfusionRegistry.Register(card.UqId, _turns);
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 不死
    /// The target (SELF: the skill's side, ENEMY: the other) is undead this turn: heals hurt it
    /// and poison heals it.
    /// </summary>
    public class Undead : AbstractSkillEffect
    {
        [JsonProperty] public SkillTarget Target { get; protected set; }

        public Undead(string param = null) : base(param)
        {
            // SELF is the target when there is no parameter or no target key.
            Target = SkillTarget.SELF;
            if (param == null) return;
            Target = SkillParamParser.Parse<SkillTarget>("target", SimpleJSON.JSON.Parse(param), SkillTarget.SELF);
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.UNDEAD; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The undead state is set through the turn model for the side Target names, whoever's
            // turn it is.
            turnModel.SetUndeadRegion(skill, Target);
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 貫通
    /// The attacks of the skill's side (of a tribe when given) go through the protections.
    /// </summary>
    public class Penetrate : AbstractSkillEffect
    {
        [JsonProperty] public Tribe SpecTribe { get; protected set; }

        public Penetrate(string param = null) : base(param)
        {
            SpecTribe = Tribe.ALL;
            if (param == null) return;
            SpecTribe = SkillParamParser.Parse<Tribe>("tribe", SimpleJSON.JSON.Parse(param), Tribe.ALL);
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.PENETRATE; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Without a penetrate registry on the turn model, the skill is only logged.
            if (turnModel.PenetrateRegistory != null)
            {
                turnModel.PenetrateRegistory.Register(skill, turnModel.IsSimulation);
            }
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 竜鱗
    /// The special damage the skill's side takes is lowered.
    /// </summary>
    public class DragonScale : AbstractSkillEffect
    {
        public DragonScale(string param = null) : base(param) { }

        [JsonIgnore] public override SkillType Type { get { return SkillType.DRAGON_SCALE; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            turnModel.AddDragonScale(skill);
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 召喚
    /// Calls the card the skill summons onto the cells its method picks (empty cells), for the
    /// skill's side.
    /// </summary>
    public class Summon : AbstractSkillEffect
    {
        public Summon(string param = null) : base(param) { }

        [JsonIgnore] public override SkillType Type { get { return SkillType.SUMMON; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Without a summons registry or a board nothing happens, not even the KPI log.
            if (turnModel.SummonsRegistory == null || turnModel.Board == null)
            {
                return;
            }
            if (turnModel.SummonInfos == null)
            {
                turnModel.SummonInfos = new List<SummonInfo>();
            }
            var seed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            // The candidates are empty cells that are not NullGameBoardCellModel. The method picks
            // among them using the skill's location, side and seed, and a null result counts as no
            // cells.
            var cells = method.Value(turnModel.Board.AllCells.Where(c => c.IsEmpty && !(c is NullGameBoardCellModel)),
                                     new List<ICellFilter>(), skill.Location, skill.Region, seed) ?? Enumerable.Empty<ICell>();
            // The summoner is the card whose skill this is: the card on the skill's cell.
            var summonerCell = skill.HasLocation ? turnModel.Board.GetCellByLocation(skill.Location) : null;
            // When the skill has no location or its cell holds no card, the skill's own id stands
            // in as the summoner.
            var summonerUqId = summonerCell != null && summonerCell.HasCard ? summonerCell.CardUqID : skill.UqId;
            // The picked cells are turned into a list before the loop puts cards on them, because
            // placing a card changes the IsEmpty value the query filters on.
            foreach (var cell in cells.ToList())
            {
                var info = turnModel.SummonsRegistory.Summon(summonerUqId, cell, skill, turnModel, stateMachine);
                // A cell the registry returns no summon for is left untouched.
                if (info == null)
                {
                    continue;
                }
                // The cell is handed to the skill's side before the summoned card is placed on it.
                cell.Region = skill.Region;
                cell.RegisterCard(info.Summoned);
                turnModel.SummonInfos.Add(info);
            }
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }

    /// <summary>
    /// 時計
    /// The clock of a skill that lives a number of turns (LIFETIME: the skill dies when it
    /// reaches 0) or that fires when it reaches 0 (CLOCKBOMB); it counts down each turn of its
    /// side.
    /// </summary>
    public class Clock : AbstractSkillEffect
    {
        [JsonProperty] public ClockType ClockType { get; protected set; }
        [JsonProperty] public Common.Interfaces.ISkillDef Target { get; protected set; }
        [JsonProperty] public int Duration { get; set; }

        /// <summary>
        /// Duration starts from the target's clock definition when it has one, else from
        /// MAX_DURATION. Both constructors do the same; this one and the JSON constructor differ
        /// only in argument order.
        /// </summary>
        public Clock(Common.Interfaces.ISkillDef targetSkill, ClockType clockType, string paramstr) : base(paramstr)
        {
            Target = targetSkill;
            ClockType = clockType;
            var clockDef = targetSkill as IClockSkillDef;
            Duration = clockDef != null ? clockDef.Duration : AbstractClockSkillDef.MAX_DURATION;
        }

        [JsonConstructor]
        public Clock(ClockType clockType, Common.Interfaces.ISkillDef target, string param) : base(param)
        {
            ClockType = clockType;
            Target = target;
            var clockDef = target as IClockSkillDef;
            Duration = clockDef != null ? clockDef.Duration : AbstractClockSkillDef.MAX_DURATION;
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.CLOCK; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The clock ticks only on its own side's turn. A Duration of int.MaxValue never ticks.
            if (skill.Region != turnModel.TurnRegion || Duration == int.MaxValue)
            {
                return;
            }
            // Both the effect's Duration and the skill definition's own counter go down by one.
            Duration--;
            var clockDef = skill.SkillDef as IClockSkillDef;
            if (clockDef != null)
            {
                clockDef.DecrementDuration();
            }
            // A Duration of 2 drops to 1 on the first own turn and returns. The second own turn
            // brings it to 0, and the skills die.
            if (Duration > 0)
            {
                return;
            }
            // 時間切れ: the watched skill and its watcher die.
            var uqid = Target == null ? skill.UqId : Target.UqId;
            // Every skill that shares the target's id dies, or every skill sharing this skill's id
            // when no target is set. The clock skill itself dies too.
            stateMachine.AllSkills.Where(s => s.UqId == uqid).ToList().ForEach(s => s.IsDead = true);
            skill.IsDead = true;
        }
    }

    /// <summary>
    /// ヘイスト／ディレイ
    /// Changes the clocks of the other side's skills by "turn" (a haste brings them nearer, a
    /// delay pushes them back).
    /// </summary>
    public class ChangeClockCount : AbstractSkillEffect
    {
        [JsonProperty] protected int _turnCount;

        public ChangeClockCount(string param = null) : base(param)
        {
            // One turn when there is no parameter or no turn key.
            _turnCount = 1;
            if (param == null) return;
            _turnCount = SkillParamParser.Parse<int>("turn", SimpleJSON.JSON.Parse(param), 1);
        }

        [JsonIgnore] public override SkillType Type { get { return SkillType.CLOCK; } }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // A skill whose id contains HST hastens with a negative delta; any other skill delays
            // with a positive one.
            var delta = skill.Id != null && skill.Id.Contains("HST") ? -_turnCount : _turnCount;
            // Only live skills of the other side whose effect is a Clock are changed.
            var targets = stateMachine.AllSkills
                .Where(s => !s.IsDead && s.Region != skill.Region && s.Effect is Clock)
                .ToList();
            foreach (var target in targets)
            {
                var clock = (Clock)target.Effect;
                // The new Duration is kept within 1..MAX_DURATION. A clock at 2 hastened by 3
                // becomes 1, not -1, so it runs out on its next own tick.
                clock.Duration = Math.Max(1, Math.Min(AbstractClockSkillDef.MAX_DURATION, clock.Duration + delta));
                // Each change is recorded with the new duration, the delta and a priority from
                // SkillUtils.
                turnModel.ChangedClockCount.Add(new ChangedClock(target.UqId, target.Location, skill.Type, clock.Duration, delta, SkillUtils.GetHasteDelayPriority(skill)));
            }
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }
    }
}
