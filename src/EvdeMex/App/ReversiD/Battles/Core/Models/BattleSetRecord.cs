/*
 * Records one piece placement in a battle: which card was put where and when, the special cell it
 * landed on, the cells it flipped, and the skills it set off. Those skills are the main skill,
 * combos, and opponent traps, counters, defences, continuous and aura skills. Skill records come
 * in through AddSkillRecord, ProcessSkillCandidate and AddOpponentContinuousOrAuraSkillRecord.
 * SetPostPutSituation then fills in position, cell label and flips from the board and the visitor.
 * The sum methods supply BattleResultRecord. SetQuestionCellResult has to run before
 * SetPostPutSituation for a question cell to get its specific label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleSetRecord
    {
        [JsonProperty("ms")]
        public int Time;
        [JsonProperty("ci")]
        public string Chara;
        [JsonProperty("x")]
        public int X;
        [JsonProperty("y")]
        public int Y;
        [JsonProperty("by")]
        public string BoxType;
        [JsonProperty("bv")]
        public float BoxEffect;
        /// <summary>
        /// Stays null until SetPostPutSituation or the JSON constructor sets it, and is left out of
        /// the JSON while null.
        /// </summary>
        [JsonProperty("t")]
        public List<BattleTurnOverRecord> TurnOver;
        [JsonProperty("s")]
        public BattleSkillRecord Skill;
        /// <summary>
        /// Lists start empty, so Add and the Count checks work on an instance made by the
        /// parameterless constructor.
        /// </summary>
        [JsonProperty("c")]
        public List<BattleSkillRecord> Combo = new List<BattleSkillRecord>();
        [JsonProperty("tr")]
        public List<BattleOpponentsSkillRecord> Trap = new List<BattleOpponentsSkillRecord>();
        [JsonProperty("co")]
        public List<BattleOpponentsSkillRecord> Counter = new List<BattleOpponentsSkillRecord>();
        [JsonProperty("de")]
        public List<BattleOpponentsSkillRecord> Defence = new List<BattleOpponentsSkillRecord>();
        [JsonProperty("con")]
        public List<BattleSkillRecord> Continous = new List<BattleSkillRecord>();
        [JsonProperty("au")]
        public List<BattleSkillRecord> Aura = new List<BattleSkillRecord>();

        /// <summary>
        /// Not written to JSON. SetPostPutSituation sets it back to false.
        /// </summary>
        [JsonIgnore]
        public bool Passed;

        /// <summary>
        /// Shows whether SetBoxValue ran, which a BoxEffect of 0 alone cannot show.
        /// </summary>
        private bool hasBoxValue = false;

        /// <summary>
        /// Position and reason of a question cell outcome, kept until SetPostPutSituation compares
        /// it with the cell being placed on.
        /// </summary>
        private BattleQuestionCellResult questionCellResult;

        [JsonConstructor]
        public BattleSetRecord(int ms, string ci, int x, int y, string by, float bv, List<BattleTurnOverRecord> t, BattleSkillRecord s, List<BattleSkillRecord> c, List<BattleOpponentsSkillRecord> tr, List<BattleOpponentsSkillRecord> co, List<BattleOpponentsSkillRecord> de, List<BattleSkillRecord> con, List<BattleSkillRecord> au)
        {
            Time = ms;
            Chara = ci;
            X = x;
            Y = y;
            BoxType = by;
            BoxEffect = (float)bv;
            TurnOver = t;
            Skill = s;
            // Missing lists in the JSON become empty lists, so the sum and ShouldSerialize methods
            // never call Count on null. TurnOver and Skill stay null when absent.
            Combo = c == null ? new List<BattleSkillRecord>() : c;
            Trap = tr == null ? new List<BattleOpponentsSkillRecord>() : tr;
            Counter = co == null ? new List<BattleOpponentsSkillRecord>() : co;
            Defence = de == null ? new List<BattleOpponentsSkillRecord>() : de;
            Continous = con == null ? new List<BattleSkillRecord>() : con;
            Aura = au == null ? new List<BattleSkillRecord>() : au;
        }

        public BattleSetRecord()
        {
        }

        public void SetQuestionCellResult(ILocation location, Reason reason)
        {
            // Col becomes X and Row becomes Y, the order SetPostPutSituation compares against its
            // x and y arguments.
            questionCellResult = new BattleQuestionCellResult(location.Col, location.Row, reason);
        }

        /// <summary>
        /// Keeps only the first main skill offered. When Skill is empty it stores the record and
        /// returns true; otherwise Skill is left as is and it returns false.
        /// </summary>
        public bool ProcessSkillCandidate(BattleSkillRecord skillRecord)
        {
            if (Skill == null)
            {
                Skill = skillRecord;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chara is the deck index of the visitor's card, looked up for the side whose turn it is.
        /// BoxType comes from the board cell at (x, y), and only heal and damage cells get a box
        /// value. TurnOver is built from the visitor's flipped cells, and a nonzero sacrifice value
        /// is copied onto the main skill.
        /// </summary>
        public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int x, int y, BattleDeckRecord deck, int putTime)
        {
            this.Passed = false;
            var putCard = modelVisitor.Card;
            this.Chara = deck.GetCardIndex(putCard.UqId, modelVisitor.IsPlayersTurn);
            this.X = x;
            this.Y = y;
            this.Time = putTime;

            var cell = gameMaster.Board[x, y];

            // The specific question label is used only when a stored result exists for this same
            // position. With no stored result, a different position, or an unlisted reason, the
            // label is plain question.
            if (cell.SpecialCellType == SpecialCellType.QUESTION)
            {
                if (questionCellResult != null && x == this.questionCellResult.X && y == this.questionCellResult.Y)
                {
                    switch (this.questionCellResult.Reason)
                    {
                        case Reason.HAS_CELL_CHARA_BUFF:
                            this.BoxType = "q2charabuff";
                            break;

                        // Question outcomes that heal or damage also store the registry amount,
                        // cut to an int, as the box value.
                        case Reason.HAS_CELL_HEAL:
                            this.BoxType = "q2heal";
                            this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_HEAL));
                            break;

                        case Reason.HAS_CELL_DMG_A:
                            this.BoxType = "q2dmgA";
                            this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_DMG));
                            break;

                        case Reason.HAS_CELL_DMG_B:
                            this.BoxType = "q2dmgB";
                            this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_DMG));
                            break;

                        default:
                            this.BoxType = "question";
                            break;
                    }
                }
                else
                {
                    this.BoxType = "question";
                }
            }
            else
            {
                // A cell counts as consumable when both regions own it or the side to move owns
                // it. Heal and damage cells record a box value only when consumable, but their
                // label is set either way. Example: a heal cell owned by the other side gives
                // heal_enemy with no box value.
                bool consumable = cell.SpecialCellOwner == Region.BOTH || cell.SpecialCellOwner == modelVisitor.TurnRegion;

                // Buff cells are labelled by their tribe bonus and skip the special cell type
                // switch.
                if (cell.IsBuffCell)
                {
                    switch (cell.TribeBonus)
                    {
                        case Tribe.GOD:
                            this.BoxType = "god";
                            break;

                        case Tribe.DEMON:
                            this.BoxType = "demon";
                            break;

                        case Tribe.DRAGON:
                            this.BoxType = "dragon";
                            break;

                        case Tribe.ALL:
                            this.BoxType = "charabuff";
                            break;

                        default:
                            this.BoxType = string.Empty;
                            break;
                    }
                }
                else
                {
                    switch (cell.SpecialCellType)
                    {
                        // A plain cell leaves BoxType unchanged, so on a new record it stays null
                        // at this point.
                        case SpecialCellType.NONE:
                            break;

                        case SpecialCellType.HEAL:
                            this.BoxType = "heal";
                            if (consumable)
                            {
                                this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_HEAL));
                            }

                            break;

                        case SpecialCellType.DMG_A:
                            this.BoxType = "dmgA";
                            if (consumable)
                            {
                                this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_DMG));
                            }

                            break;

                        case SpecialCellType.DMG_B:
                            this.BoxType = "dmgB";
                            if (consumable)
                            {
                                this.SetBoxValue((int)modelVisitor.DmgRegistry.Value(DmgType.CELL_DMG));
                            }

                            break;

                        case SpecialCellType.SAVOID:
                            this.BoxType = "savoid";
                            break;

                        default:
                            this.BoxType = string.Empty;
                            break;
                    }
                }

                // Only cells owned by a single side get a suffix: _self when the owner is the side
                // to move, _enemy otherwise. Cells owned by both keep the bare label. Example: a
                // dmgA cell owned by the moving side becomes dmgA_self.
                if (cell.SpecialCellOwner == Region.WHITE || cell.SpecialCellOwner == Region.BLACK)
                {
                    if (cell.SpecialCellOwner == modelVisitor.TurnRegion)
                    {
                        this.BoxType = this.BoxType + "_self";
                    }
                    else
                    {
                        this.BoxType = this.BoxType + "_enemy";
                    }
                }
            }

            var result = modelVisitor.FLines;
            // Each flipped cell becomes a turn-over record. That record finds the cell's previous
            // card in the board state from before this piece was placed.
            this.TurnOver = result.Flips.Select(c => new BattleTurnOverRecord(c, modelVisitor, deck)).ToList();

            // Sacrifice damage is copied only when it is nonzero and a main skill exists, so a
            // zero never overwrites a value already on the skill.
            if (modelVisitor.DmgRegistry.Value(DmgType.SACRIFICE) != 0 && this.Skill != null)
            {
                this.Skill.CompensationDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.SACRIFICE);
            }
        }

        /// <summary>
        /// The value is kept as a float, though every call here passes a registry value already cut
        /// to an int.
        /// </summary>
        private void SetBoxValue(float value)
        {
            this.BoxEffect = value;
            this.hasBoxValue = true;
        }

        /// <summary>
        /// Combo records pile up in Combo. Any other record replaces Skill, unlike
        /// ProcessSkillCandidate, which keeps the first one.
        /// </summary>
        public void AddSkillRecord(BattleSkillRecord skillRecord)
        {
            if (skillRecord.IsCombo)
            {
                this.Combo.Add(skillRecord);
            }
            else
            {
                this.Skill = skillRecord;
            }
        }

        /// <summary>
        /// Opponent skills are split by the ISkill aura flag: aura skills go to Aura and all others
        /// to Continous.
        /// </summary>
        public void AddOpponentContinuousOrAuraSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
        {
            if (skill.IsAura)
            {
                this.Aura.Add(skillRecord);
            }
            else
            {
                this.Continous.Add(skillRecord);
            }
        }

        /// <summary>
        /// Adds the main skill's heal to every combo heal. Aggregate without a seed throws on an
        /// empty sequence, which the Count check avoids. Example: a main heal of 10 and combo heals
        /// of 5 and 3 give 18.
        /// </summary>
        public int GetHealSum()
        {
            int sum = 0;

            if (this.Skill != null)
            {
                sum += this.Skill.SkillHeal;
            }

            if (this.Combo.Count > 0)
            {
                sum += this.Combo.Select(skillRecord => skillRecord.SkillHeal).Aggregate((a, b) => a + b);
            }

            return sum;
        }

        /// <summary>
        /// Sums SkillDamage over the opponent trap records and returns 0 when there are none. The
        /// Count check keeps the unseeded Aggregate off an empty list.
        /// </summary>
        public int GetOpponentTrapDamageSum()
        {
            if (this.Trap.Count > 0)
            {
                return this.Trap.Select(skillRecord => skillRecord.SkillDamage).Aggregate((a, b) => a + b);
            }

            return 0;
        }

        /// <summary>
        /// Same summing as the trap total, over counter records.
        /// </summary>
        public int GetOpponentCounterDamageSum()
        {
            if (this.Counter.Count > 0)
            {
                return this.Counter.Select(skillRecord => skillRecord.SkillDamage).Aggregate((a, b) => a + b);
            }

            return 0;
        }

        /// <summary>
        /// Applies the undead drain conversion to the main skill, if one exists, and to each combo
        /// record.
        /// </summary>
        public void ConvertDrainSkillByUndead()
        {
            if (Skill != null)
            {
                Skill.ConvertDrainSkillByUndead();
            }

            Combo.ForEach(skill => { skill.ConvertDrainSkillByUndead(); });
        }

        /// <summary>
        /// Only the main skill is searched, not the combo records. Returns false when there is no
        /// main skill.
        /// </summary>
        public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
        {
            if (Skill != null)
            {
                return Skill.FindAndSetSummonedSkillRecord(uqId, skillRecord);
            }

            return false;
        }

        /// <summary>
        /// Both sides of each comparison go through ValidateUqId before Equals. Every matching
        /// record, main or combo, gets the buff rate.
        /// </summary>
        public void SetPredationBuffRate(string uqId, float buffRate)
        {
            uqId = BattleRecords.ValidateUqId(uqId);

            if (Skill != null)
            {
                string skuqId = BattleRecords.ValidateUqId(Skill.UqId);
                if (skuqId.Equals(uqId))
                {
                    Skill.Buff = buffRate;
                }
            }

            foreach (var skill in Combo)
            {
                string skuqId = BattleRecords.ValidateUqId(skill.UqId);
                if (skuqId.Equals(uqId))
                {
                    skill.Buff = buffRate;
                }
            }
        }

        /// <summary>
        /// Newtonsoft calls a ShouldSerialize method named after a member to decide whether to
        /// write it. Here null values and empty lists are left out.
        /// </summary>
        public bool ShouldSerializeBoxType()
        {
            return BoxType != null;
        }

        public bool ShouldSerializeBoxValue()
        {
            return this.hasBoxValue;
        }

        public bool ShouldSerializeTurnOver()
        {
            return TurnOver != null;
        }

        public bool ShouldSerializeSkill()
        {
            return Skill != null;
        }

        public bool ShouldSerializeCombo()
        {
            return Combo.Count > 0;
        }

        public bool ShouldSerializeTrap()
        {
            return Trap.Count > 0;
        }

        public bool ShouldSerializeCounter()
        {
            return Counter.Count > 0;
        }

        public bool ShouldSerializeDefence()
        {
            return Defence.Count > 0;
        }

        public bool ShouldSerializeContinous()
        {
            return Continous.Count > 0;
        }

        public bool ShouldSerializeAura()
        {
            return Aura.Count > 0;
        }
    }
}
