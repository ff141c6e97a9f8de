/*
 * Builds the records of skill activations and their side effects that are written to compact JSON
 * with Newtonsoft, using short property keys. Most numeric values sit behind setters that raise a
 * matching has-flag. The ShouldSerialize methods then leave out any value that was never assigned,
 * which keeps an unset value apart from an explicit zero. Each record type has a JsonConstructor
 * for reading and a second constructor that builds it from live battle objects, turning card uqIds
 * into deck indices through BattleDeckRecord.GetCardIndex. A summon nested in a skill record can
 * later be given the summoned card's own skill record, matched by the uqId of its primary skill.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Record of one skill activation. The identity fields are filled at construction, and the
    /// effect values are assigned afterwards only as they occur.
    /// </summary>
    public class BattleSkillRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("s")]
        public string Skill;

        /// <summary>
        /// Every assignment raises hasBuff, even an assignment of 0f, so "vb" is written once it
        /// has been assigned. The other value properties follow the same pattern with their own
        /// flags.
        /// </summary>
        [JsonProperty("vb")]
        public float Buff
        {
            get { return buff; }
            set
            {
                buff = value;
                hasBuff = true;
            }
        }

        [JsonProperty("vd")]
        public int SkillDamage
        {
            get { return skillDamage; }
            set
            {
                skillDamage = value;
                hasSkillDamage = true;
            }
        }

        [JsonProperty("vh")]
        public int SkillHeal
        {
            get { return skillHeal; }
            set
            {
                skillHeal = value;
                hasSkillHeal = true;
            }
        }

        [JsonProperty("vp")]
        public int SkillPoison
        {
            get { return skillPoison; }
            set
            {
                skillPoison = value;
                hasSkillPoison = true;
            }
        }

        [JsonProperty("vpth")]
        public int SkillPoisonToHeal
        {
            get { return skillPoisonToHeal; }
            set
            {
                skillPoisonToHeal = value;
                hasSkillPoisonToHeal = true;
            }
        }

        [JsonProperty("vhtp")]
        public int SkillHealToPoison
        {
            get { return skillHealToPoison; }
            set
            {
                skillHealToPoison = value;
                hasSkillHealToPoison = true;
            }
        }

        [JsonProperty("alt")]
        public BattleAltEffectRecord AltEffect;

        [JsonProperty("ss")]
        public BattleSummonRecord[] SummonSet;

        [JsonProperty("_isc_")]
        public bool IsCombo;

        [JsonProperty("_iscb_")]
        public bool IsClockBomb;

        [JsonProperty("_isee_")]
        public bool IsEffectEmpty;

        [JsonProperty("cod")]
        public int CompensationDamage
        {
            get { return compensationDamage; }
            set
            {
                compensationDamage = value;
                hasCompensationDamage = true;
            }
        }

        [JsonProperty("_uqid_")]
        public string UqId;

        /// <summary>
        /// The flags start false. Only the matching setters set them, and only
        /// ConvertDrainSkillByUndead clears one (hasSkillHeal). The ShouldSerialize methods read
        /// them.
        /// </summary>
        private bool hasBuff;

        private bool hasSkillDamage;

        private bool hasSkillHeal;

        private bool hasSkillPoison;

        private bool hasSkillPoisonToHeal;

        private bool hasSkillHealToPoison;

        private bool hasCompensationDamage;

        private float buff;

        private int skillDamage;

        private int skillHeal;

        private int skillPoison;

        private int skillPoisonToHeal;

        private int skillHealToPoison;

        private int compensationDamage;

        /// <summary>
        /// Each value setter runs here, so every has-flag ends up true after reading. A record that
        /// is read and then written again therefore writes every value key, with 0 for any key that
        /// was missing from the input.
        /// </summary>
        [JsonConstructor]
        public BattleSkillRecord(string ci, string s, float vb, int vd, int vh, int vp, int vpth, int vhtp, BattleAltEffectRecord alt, BattleSummonRecord[] ss,
            int cod, bool _isc_, bool _iscb_, bool _isee_, string _uqid_)
        {
            Chara = ci;
            Skill = s;
            AltEffect = alt;
            SummonSet = ss;
            IsCombo = _isc_;
            IsClockBomb = _iscb_;
            IsEffectEmpty = _isee_;
            Buff = vb;
            SkillDamage = vd;
            SkillHeal = vh;
            SkillPoison = vp;
            SkillPoisonToHeal = vpth;
            SkillHealToPoison = vhtp;
            CompensationDamage = cod;
            IsCombo = _isc_;
            IsClockBomb = _iscb_;
            IsEffectEmpty = _isee_;
            UqId = _uqid_;
        }

        /// <summary>
        /// Builds from a live skill and leaves all values unset, so none of the value keys are
        /// written until the caller assigns them.
        /// </summary>
        public BattleSkillRecord(ISkill skill, BattleDeckRecord deck)
        {
            Skill = skill.Id;
            // For uqIds that contain "_comp", the skill's Name is recorded in place of its Id.
            if (skill.UqId.Contains("_comp")) Skill = skill.Name;

            Chara = deck.GetCardIndex(skill.UqId);
            // A skill that is not primary is recorded as a combo use.
            IsCombo = !(skill.IsPrimary);
            // A clock-bomb definition counts as a clock bomb, and so does a uqId that contains
            // "_conv".
            IsClockBomb = skill.SkillDef is ClockBombDef || skill.UqId.Contains("_conv");
            UqId = skill.UqId;
        }

        /// <summary>
        /// Acts only when both damage and heal were assigned. It moves the heal amount into
        /// SkillHealToPoison and clears the heal flag so that "vh" is dropped. Example: vd 30 and
        /// vh 15 become vd 30 and vhtp 15 with no vh. A second call does nothing because
        /// hasSkillHeal is already false.
        /// </summary>
        public void ConvertDrainSkillByUndead()
        {
            if (hasSkillDamage && hasSkillHeal)
            {
                SkillHealToPoison = skillHeal;
                hasSkillHeal = false;
                skillHeal = 0;
            }
        }

        /// <summary>
        /// The combo flag is compared as well as the uqId, so the primary use and the combo use of
        /// the same uqId count as different records.
        /// </summary>
        public bool IsSameSkill(ISkill skill)
        {
            return UqId == skill.UqId && IsCombo == !skill.IsPrimary;
        }

        /// <summary>
        /// Offers the record to each summon in order and stops at the first one that accepts it.
        /// Returns false when SummonSet is null or when no summon matches.
        /// </summary>
        public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
        {
            if (SummonSet != null)
            {
                foreach (var summonRecord in SummonSet)
                {
                    if (summonRecord.FindAndSetSummonedSkillRecord(uqId, skillRecord))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Newtonsoft calls ShouldSerialize followed by the property name before it writes that
        /// member. Returning false leaves the key out.
        /// </summary>
        public bool ShouldSerializeBuff()
        {
            return hasBuff;
        }
        public bool ShouldSerializeSkillDamage()
        {
            return hasSkillDamage;
        }
        public bool ShouldSerializeSkillHeal()
        {
            return hasSkillHeal;
        }
        public bool ShouldSerializeSkillPoison()
        {
            return hasSkillPoison;
        }
        public bool ShouldSerializeSkillPoisonToHeal()
        {
            return hasSkillPoisonToHeal;
        }
        public bool ShouldSerializeSkillHealToPoison()
        {
            return hasSkillHealToPoison;
        }
        public bool ShouldSerializeAltEffect()
        {
            return AltEffect != null;
        }
        public bool ShouldSerializeSummonSet()
        {
            return SummonSet != null;
        }
        public bool ShouldSerializeCompensationDamage()
        {
            return hasCompensationDamage;
        }
    }

    /// <summary>
    /// Optional side effects attached to a skill record. Each member is written only when it is
    /// non-null, and Effect only when it is non-zero.
    /// </summary>
    public class BattleAltEffectRecord
    {
        [JsonProperty("effect")]
        public float Effect;

        [JsonProperty("avoid")]
        public string[] Avoid;

        [JsonProperty("cc")]
        public BattleCellChangeRecord[] CellChange;

        [JsonProperty("lck")]
        public string Lock;

        [JsonProperty("target")]
        public string Target;

        [JsonProperty("effect_ar")]
        public BattleClockCountChangeRecord[] ClockCountChange;

        [JsonProperty("disappear")]
        public BattleShiftCurseRecord[] ShiftCurse;

        public BattleAltEffectRecord() { }

        /// <summary>
        /// Builds one entry per uqId, in list order, and replaces any earlier array. A uqId that
        /// appears twice gives two entries.
        /// </summary>
        public void SetClockCountChange(SkillTarget target, List<string> targetUqIds, int turnCount, BattleDeckRecord deck)
        {
            ClockCountChange = targetUqIds.Select(targetUqId => new BattleClockCountChangeRecord(target, targetUqId, turnCount, deck)).ToArray();
        }

        /// <summary>
        /// Merges repeated uqIds into a single entry whose Num counts them. Example: [a, b, a]
        /// gives a with Num 2 and b with Num 1. The target and the deck index are taken once, from
        /// the first occurrence.
        /// </summary>
        public void SetShiftCurse(SkillTarget target, List<string> disappearingCardUqIds, BattleDeckRecord deck)
        {
            Dictionary<string, BattleShiftCurseRecord> recordDictionary = new Dictionary<string, BattleShiftCurseRecord>();
            foreach (string disappearingCardUqId in disappearingCardUqIds)
            {
                if (recordDictionary.ContainsKey(disappearingCardUqId))
                {
                    recordDictionary[disappearingCardUqId].Num += 1;
                }
                else
                {
                    BattleShiftCurseRecord record = new BattleShiftCurseRecord(target, disappearingCardUqId, deck);
                    recordDictionary[disappearingCardUqId] = record;
                }
            }
            ShiftCurse = recordDictionary.Values.ToArray();
        }

        /// <summary>
        /// An Effect of exactly 0f is left out, so a real zero reads back the same as an absent
        /// key.
        /// </summary>
        public bool ShouldSerializeEffect()
        {
            return Effect != 0f;
        }
        public bool ShouldSerializeAvoid()
        {
            return Avoid != null;
        }
        public bool ShouldSerializeCellChange()
        {
            return CellChange != null;
        }
        public bool ShouldSerializeLock()
        {
            return Lock != null;
        }
        public bool ShouldSerializeTarget()
        {
            return Target != null;
        }
        public bool ShouldSerializeClockCountChange()
        {
            return ClockCountChange != null;
        }
        public bool ShouldSerializeShiftCurse()
        {
            return ShiftCurse != null;
        }
    }

    public class BattleClockCountChangeRecord
    {
        [JsonProperty("target")]
        public string Target;

        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("turn")]
        public int Turn;

        [JsonConstructor]
        public BattleClockCountChangeRecord(string target, string ci, int turn)
        {
            Target = target;
            Chara = ci;
            Turn = turn;
        }

        public BattleClockCountChangeRecord(SkillTarget target, string targetUqId, int turn, BattleDeckRecord deck)
        {
            // Any target other than ENEMY is written as "self".
            Target = target == SkillTarget.ENEMY ? "enemy" : "self";
            Chara = deck.GetCardIndex(targetUqId);
            Turn = turn;
        }
    }

    public class BattleShiftCurseRecord
    {
        [JsonProperty("target")]
        public string Target;

        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("num")]
        public int Num;

        public BattleShiftCurseRecord(SkillTarget target, string targetUqId, BattleDeckRecord deck)
        {
            // This is the opposite test from the clock-count record: here any target other than
            // SELF is written as "enemy".
            if (target == SkillTarget.SELF)
            {
                Target = "self";
            }
            else
            {
                Target = "enemy";
            }
            Chara = deck.GetCardIndex(targetUqId);
            Num = 1;
        }

        [JsonConstructor]
        public BattleShiftCurseRecord(string target, string ci, int num)
        {
            Target = target;
            Chara = ci;
            Num = num;
        }
    }

    /// <summary>
    /// A summon placed by a skill. X comes from the target cell's column and Y from its row.
    /// </summary>
    public class BattleSummonRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("x")]
        public int X;

        [JsonProperty("y")]
        public int Y;

        [JsonProperty("s")]
        public BattleSkillRecord Skill;

        /// <summary>
        /// This field is private, but the attribute still makes it part of the JSON. No
        /// ShouldSerialize method covers it.
        /// </summary>
        [JsonProperty("_psuqid_")]
        private string primarySkillUqId;

        [JsonConstructor]
        public BattleSummonRecord(string ci, int x, int y, BattleSkillRecord s, string _psuqid_)
        {
            Chara = ci;
            X = x;
            Y = y;
            Skill = s;
            primarySkillUqId = _psuqid_;
        }

        /// <summary>
        /// Skill stays null here and is filled later by FindAndSetSummonedSkillRecord. When no
        /// primary skill was created, primarySkillUqId stays null and can never match.
        /// </summary>
        public BattleSummonRecord(SummonInfo summonInfo, BattleDeckRecord deck)
        {
            Chara = deck.GetCardIndex(summonInfo.Summoned.UqId);
            X = summonInfo.TargetCell.Location.Col;
            Y = summonInfo.TargetCell.Location.Row;
            if (summonInfo.CreatedSkill_Primary != null)
                primarySkillUqId = summonInfo.CreatedSkill_Primary.UqId;
        }

        /// <summary>
        /// Attaches the given record only when its uqId equals the stored primary-skill uqId. A
        /// later match replaces an earlier attachment.
        /// </summary>
        public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
        {
            if (primarySkillUqId != null && primarySkillUqId == uqId)
            {
                Skill = skillRecord;
                return true;
            }
            return false;
        }

        public bool ShouldSerializeSkill()
        {
            return Skill != null;
        }
    }

    public class BattleCellChangeRecord
    {
        [JsonProperty("x")]
        public int X;

        [JsonProperty("y")]
        public int Y;

        [JsonProperty("to")]
        public string To;

        [JsonConstructor]
        public BattleCellChangeRecord(int x, int y, string to)
        {
            X = x;
            Y = y;
            To = to;
        }

        /// <summary>
        /// To is built in steps. It is "empty" for a cell cleared to empty. Otherwise it is a tribe
        /// name when the tribe is not the default, else a special-cell name when the special type
        /// is not the default. Tribe.ALL maps to "charabuff".
        /// </summary>
        public BattleCellChangeRecord(ModificationInfo info, Region skillRegion)
        {
            X = info.cell.Col;
            Y = info.cell.Row;
            if (info.toEmpty)
            {
                To = "empty";
            }
            else
            {
                if (info.tribe != default(Tribe))
                {
                    switch (info.tribe)
                    {
                        case Tribe.GOD:
                            To = "god";
                            break;
                        case Tribe.DEMON:
                            To = "demon";
                            break;
                        case Tribe.DRAGON:
                            To = "dragon";
                            break;
                        case Tribe.ALL:
                            To = "charabuff";
                            break;
                        default:
                            To = string.Empty;
                            break;
                    }
                }
                else if (info.special != default(SpecialCellType))
                {
                    switch (info.special)
                    {
                        case SpecialCellType.HEAL:
                            To = "heal";
                            break;
                        case SpecialCellType.DMG_A:
                            To = "dmgA";
                            break;
                        case SpecialCellType.DMG_B:
                            To = "dmgB";
                            break;
                        case SpecialCellType.SAVOID:
                            To = "savoid";
                            break;
                        case SpecialCellType.QUESTION:
                            To = "question";
                            break;
                        default:
                            To = string.Empty;
                            break;
                    }
                }

                // Adds "_self" when the owner is the skill's own region and "_enemy" otherwise,
                // but adds nothing for BOTH. Example: DRAGON owned by the skill's region gives
                // "dragon_self". When both tribe and special are default, To is still null, and
                // concatenation leaves only the suffix.
                if (info.owner != Region.BOTH)
                {
                    var regionSuffix = skillRegion == info.owner ? "_self" : "_enemy";
                    To += regionSuffix;
                }
            }
        }
    }

    /// <summary>
    /// A curse-protection skill. Value is written only once it has been assigned.
    /// </summary>
    public class BattleCurseProtectSkillRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("s")]
        public string Skill;

        [JsonProperty("v")]
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
                hasValue = true;
            }
        }

        bool hasValue;

        float _value;

        /// <summary>
        /// Calling the Value setter raises hasValue, so a record that is read back always writes
        /// "v".
        /// </summary>
        [JsonConstructor]
        public BattleCurseProtectSkillRecord(string ci, string s, float v)
        {
            Chara = ci;
            Skill = s;
            Value = v;
        }

        /// <summary>
        /// The live constructor leaves Value unset, so "v" is left out until the caller assigns it.
        /// </summary>
        public BattleCurseProtectSkillRecord(ISkill skill, BattleDeckRecord deck)
        {
            Skill = skill.Id;
            Chara = deck.GetCardIndex(skill.UqId);
        }

        public bool ShouldSerializeValue()
        {
            return hasValue;
        }
    }

    /// <summary>
    /// An opponent's skill. "d" and "v" are each written only after their setter has run, and the
    /// JsonConstructor runs both setters.
    /// </summary>
    public class BattleOpponentsSkillRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("s")]
        public string Skill;

        [JsonProperty("d")]
        public int SkillDamage
        {
            get { return skillDamage; }
            set
            {
                skillDamage = value;
                hasSkillDamage = true;
            }
        }

        [JsonProperty("v")]
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
                hasValue = true;
            }
        }

        bool hasSkillDamage;

        bool hasValue;

        int skillDamage;

        float _value;

        [JsonConstructor]
        public BattleOpponentsSkillRecord(string ci, string s, int d, float v)
        {
            Chara = ci;
            Skill = s;
            SkillDamage = d;
            Value = v;
        }

        public BattleOpponentsSkillRecord(ISkill skill, BattleDeckRecord deck)
        {
            Skill = skill.Id;
            Chara = deck.GetCardIndex(skill.UqId);
        }

        public bool ShouldSerializeSkillDamage()
        {
            return hasSkillDamage;
        }

        public bool ShouldSerializeValue()
        {
            return hasValue;
        }
    }
}
