/*
 * Captures one turn of a battle as JSON: a status snapshot, the draw and backstage state before
 * the put, the skills that fired and the outcome. A live turn is built from the GameMaster;
 * SetDrawnCard, SetNonLockedCard and SetDrawTime stash values that SetPrePutSituation turns into
 * Draw with lock, confusion and curse details, also storing the curse damage. Skill records are
 * then routed into ClockBomb or the Set record, and SetPostPutSituation or SetPostPassSituation
 * creates Result from Set, this turn and the stored curse damage. Cards are named by index strings
 * from the shared BattleDeckRecord.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleTurnRecord
    {
        [JsonProperty("tNo")]
        public int Turn;

        [JsonProperty("sta")]
        public BattleStatusRecord Status;

        [JsonProperty("dr")]
        public BattleBackStageCardRecord Draw;

        [JsonProperty("au")]
        public List<BattleSkillRecord> Aura = new List<BattleSkillRecord>();

        [JsonProperty("con")]
        public List<BattleSkillRecord> Continuous = new List<BattleSkillRecord>();

        [JsonProperty("set")]
        public BattleSetRecord Set;

        [JsonProperty("clo")]
        public List<BattleSkillRecord> ClockBomb = new List<BattleSkillRecord>();

        [JsonProperty("re")]
        public BattleResultRecord Result;

        /// <summary>
        /// -1 means no draw time was given, and SetPrePutSituation then leaves Draw's time unset.
        /// </summary>
        [JsonProperty("_dt_")]
        private int drawTime = -1;

        [JsonProperty("_dc_")]
        private IBattleCard drawnCard = null;

        [JsonProperty("_nlc_")]
        private IBattleCard nonLockedCard = null;

        // Store how much should the game treat damage from curse this turn of dragon scale is on.
        [JsonProperty("_scd_")]
        private int storedCurseDamage = 0;

        [JsonProperty("_pvpInfo_")]
        private BattleRecordInfo pvpInfo = null;

        /// <summary>
        /// Null lists become empty so the sum and ShouldSerialize methods can read Count without a
        /// null check.
        /// </summary>
        [JsonConstructor]
        public BattleTurnRecord(int tNo, BattleStatusRecord sta, BattleBackStageCardRecord dr, List<BattleSkillRecord> au, List<BattleSkillRecord> con, BattleSetRecord set, List<BattleSkillRecord> clo, BattleResultRecord re,
                IBattleCard _dc_, IBattleCard _nlc_, int _dt_, int _scd_, BattleRecordInfo _pvpInfo_)
        {
            this.Turn = tNo;
            this.Status = sta;
            this.Draw = dr;
            this.Aura = au != null ? au : new List<BattleSkillRecord>();
            this.Continuous = con != null ? con : new List<BattleSkillRecord>();
            this.Set = set;
            this.ClockBomb = clo != null ? clo : new List<BattleSkillRecord>();
            this.Result = re;
            this.drawnCard = _dc_;
            this.nonLockedCard = _nlc_;
            this.drawTime = _dt_;
            this.storedCurseDamage = _scd_;
            this.pvpInfo = _pvpInfo_;
        }

        /// <summary>
        /// Only the turn number, a status snapshot and an empty Set are filled here; Draw and
        /// Result stay null until the pre-put and post-put steps.
        /// </summary>
        public BattleTurnRecord(GameMaster gameMaster, BattleDeckRecord deck, BattleRecordInfo pvpinfo)
        {
            this.pvpInfo = pvpinfo;
            this.Turn = gameMaster.TurnCount;
            this.Status = new BattleStatusRecord(gameMaster, deck, pvpInfo);
            this.Set = new BattleSetRecord();
        }

        /// <summary>
        /// These three setters only stash values that SetPrePutSituation reads, so they must be
        /// called before it.
        /// </summary>
        public void SetDrawTime(int time)
        {
            this.drawTime = time;
        }

        public void SetDrawnCard(IBattleCard card)
        {
            this.drawnCard = card;
        }

        public void SetNonLockedCard(IBattleCard card)
        {
            this.nonLockedCard = card;
        }

        /// <summary>
        /// Fills Draw from the stashed cards and from the visitor's confusion and curse state, and
        /// sets the curse damage that SetPostPutSituation later hands to Result.
        /// </summary>
        public void SetPrePutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deck)
        {
            bool isPlayerTurn = gameMaster.CurrentRegion == gameMaster.PlayersRegion;
            if (this.drawnCard != null)
            {
                this.Draw = new BattleBackStageCardRecord(drawnCard, deck, isPlayerTurn);
                if (this.drawTime != -1) this.Draw.SetTime(drawTime);
            }
            if (this.nonLockedCard != null)
            {
                bool hostInBackStage = this.pvpInfo.IsHost;
                // Host turn follows from who is on turn and who hosts: a local player on the guest
                // side acting on their own turn gives isHostTurn false, so the guest backstage is
                // read.
                bool isHostTurn = isPlayerTurn ? hostInBackStage : !hostInBackStage;
                string[] lockedCardIndices = deck.GetLockedCardIndices(nonLockedCard, drawnCard, Status, isHostTurn);
                // With no drawn card an empty Draw is created just to carry the lock list.
                if (this.Draw == null) this.Draw = new BattleBackStageCardRecord();
                this.Draw.Lock = lockedCardIndices;
            }


            // Store if [Confused State] has happened.
            var confusedCards = modelVisitor.ConfusionRegistry.GetAllConfusedCards();
            if (confusedCards.Count != 0)
            {
                // Collect confused cards's current index as a string.
                var confusedCardIndices = deck.GetConfusedCardIndices(confusedCards);
                if (this.Draw == null) this.Draw = new BattleBackStageCardRecord();
                this.Draw.Confused = confusedCardIndices;
            }


            // Store if [Curse State] has activated.
            bool curseFlag = SetCurse(gameMaster, modelVisitor, deck);
            // Protection records are added only when SetCurse found at least one curse pair, and
            // SetCurse has always created Draw in that case.
            if (curseFlag)
            {
                if (this.Draw != null)
                {
                    // Store protection information pairs that can be associated with [Curse State] display.
                    List<PCDO> dsSkills = modelVisitor.GetDragonScaleSkills();
                    // Each dragon scale entry becomes a protect record carrying its skill, mapped
                    // through the deck, and its value.
                    if (dsSkills.Count > 0)
                    {
                        List<BattleCurseProtectSkillRecord> records = new List<BattleCurseProtectSkillRecord>();
                        foreach (var dso in dsSkills)
                        {
                            BattleCurseProtectSkillRecord skillRecord = new BattleCurseProtectSkillRecord(dso.Skill, deck);
                            skillRecord.Value = dso.Value;
                            records.Add(skillRecord);
                        }
                        this.Draw.SetCurseProtect(records);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the curse registry reports a curse and at least one checked card
        /// has a curse owner.
        /// </summary>
        private bool SetCurse(GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deck)
        {
            if (!modelVisitor.Curse.HasCursed())
            {
                // With no curse the stored damage is reset to 0 and Draw is left untouched.
                this.storedCurseDamage = 0;
                return false;
            }

            List<string> backStageUqIds = new List<string>();
            // The drawn card's id is checked first, then the backstage of the side on turn,
            // skipping empty slots and null ids.
            if (Draw != null)
            {
                string drawnCardUqId = Draw.UqId;
                if (drawnCardUqId != null) backStageUqIds.Add(drawnCardUqId);
            }

            bool isPlayerTurn = gameMaster.CurrentRegion == gameMaster.PlayersRegion;
            bool hostInBackStage = this.pvpInfo.IsHost;
            bool isHostTurn = isPlayerTurn ? hostInBackStage : !hostInBackStage;
            List<BattleBackStageCardRecord> backStageCardRecords = isHostTurn ? Status.Host.BackStage : Status.Guest.BackStage;
            backStageCardRecords.ForEach(backStageCardRecord => {
                if (backStageCardRecord != null)
                {
                    string backStageCardRecordUqId = backStageCardRecord.UqId;
                    if (backStageCardRecordUqId != null) backStageUqIds.Add(backStageCardRecordUqId);
                }
            });

            // Draw is created even when no pair is found, so after any call with an active curse
            // Draw exists and holds a possibly empty curse list.
            if (this.Draw == null) this.Draw = new BattleBackStageCardRecord();
            List<BattleCurseRecord> curses = new List<BattleCurseRecord>();
            foreach (string backStageUqId in backStageUqIds)
            {
                List<string> curseOwnerUqIds = modelVisitor.Curse.GetCurseOwnerUqIds(backStageUqId);
                // Cards with no curse owner add no record.
                if (curseOwnerUqIds.Count == 0) continue;

                // Receiver and owner ids must both be in the deck maps, or GetCardIndex throws.
                string curseReceiverIndex = deck.GetCardIndex(backStageUqId);
                foreach (string curseOwnerUqId in curseOwnerUqIds)
                {
                    string curseOwnerIndex = deck.GetCardIndex(curseOwnerUqId);
                    // The flag handed to BattleCurseRecord is whether the curse owner belongs to
                    // the host side.
                    bool isProtected = deck.IsCardHost(curseOwnerUqId);
                    curses.Add(new BattleCurseRecord(curseReceiverIndex, curseOwnerIndex, isProtected));
                }
            }

            this.Draw.SetCurse(curses);
            // The registry value for curse damage under dragon scale is truncated to int and kept
            // for BattleResultRecord.
            this.storedCurseDamage = (int)modelVisitor.DmgRegistry.Value(DmgType.CURSE_WITH_DRAGON_SCALE);
            return curses.Count > 0;
        }

        /// <summary>
        /// Clock bomb skills with effects go to ClockBomb; a clock bomb with an empty effect and
        /// every other skill go to Set.
        /// </summary>
        public void AddSkillRecord(BattleSkillRecord skillRecord)
        {
            if (skillRecord.IsClockBomb && !skillRecord.IsEffectEmpty)
            {
                ClockBomb.Add(skillRecord);
            }
            else
            {
                Set.AddSkillRecord(skillRecord);
            }
        }

        /// <summary>
        /// Skips the effect check, so clock bomb records with an empty effect land here too.
        /// </summary>
        public void AddSkillRecordToClockBomb(BattleSkillRecord skillRecord)
        {
            ClockBomb.Add(skillRecord);
        }

        public void AddOpponentContinuousOrAuraSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
        {
            Set.AddOpponentContinuousOrAuraSkillRecord(skill, skillRecord);
        }

        public void SetQuestionCellResult(ILocation location, Reason reason)
        {
            Set.SetQuestionCellResult(location, reason);
        }

        public bool ProcessSkillCandidate(BattleSkillRecord skillRecord)
        {
            return Set.ProcessSkillCandidate(skillRecord);
        }

        /// <summary>
        /// Set is completed first because BattleResultRecord reads it along with this turn and the
        /// stored curse damage.
        /// </summary>
        public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int col, int row, BattleDeckRecord deckRecord, int putTime)
        {
            Set.SetPostPutSituation(gameMaster, modelVisitor, col, row, deckRecord, putTime);
            Result = new BattleResultRecord(gameMaster, modelVisitor, Set, this, this.storedCurseDamage);
        }

        public void SetPrePassSituation()
        {
            // A passed turn drops Set from the JSON through ShouldSerializeSet.
            Set.Passed = true;
        }

        public void SetPostPassSituation(GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deckRecord)
        {
            // Curse state is gathered again here, which can create Draw and refreshes the stored
            // damage before Result is built with no Set.
            SetCurse(gameMaster, modelVisitor, deckRecord);
            Result = new BattleResultRecord(gameMaster, modelVisitor, (BattleSetRecord)null, this, this.storedCurseDamage);
        }

        public void SetCardSkillLocationInfo(GameMaster gameMaster, IBattleCard card, bool isPlayerTurn, bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
        {
            // Draw may be null when nothing was drawn, locked, confused or cursed, so it is
            // updated only if present; Status is always updated.
            if (Draw != null)
                Draw.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);

            Status.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, isHostTurn, location, comboLocations, deckRecord);
        }

        public int GetContinuousHealSum()
        {
            // Aggregate without a seed throws on an empty sequence, hence the Count guard
            // returning 0; the two poison sums below use the same guard.
            if (Continuous.Count > 0)
                return Continuous.Select(skillRecord => skillRecord.SkillHeal).Aggregate((a, b) => a + b);
            return 0;
        }

        public int GetAuraPoisonDamageSum()
        {
            if (Aura.Count > 0)
                return Aura.Select(skillRecord => skillRecord.SkillPoison).Aggregate((a, b) => a + b);
            return 0;
        }

        public int GetContinuousPoisonDamageSum()
        {
            if (Continuous.Count > 0)
                return Continuous.Select(skillRecord => skillRecord.SkillPoison).Aggregate((a, b) => a + b);
            return 0;
        }

        /// <summary>
        /// Returns true as soon as any continuous record matches by IsSameSkill.
        /// </summary>
        public bool DoesAlreadyHasSameContinousSkill(ISkill skill)
        {
            foreach (var record in Continuous)
            {
                if (record.IsSameSkill(skill)) return true;
            }
            return false;
        }

        /// <summary>
        /// Clock bomb records are searched before Set; the first record that accepts the skill
        /// record ends the search, and a null Set counts as not found.
        /// </summary>
        public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
        {
            foreach (var cbr in ClockBomb)
            {
                if (cbr.FindAndSetSummonedSkillRecord(uqId, skillRecord)) return true;
            }
            return Set != null && Set.FindAndSetSummonedSkillRecord(uqId, skillRecord);
        }

        public bool ShouldSerializeDraw()
        {
            return Draw != null;
        }

        public bool ShouldSerializeAura()
        {
            return this.Aura.Count > 0;
        }

        public bool ShouldSerializeContinuous()
        {
            return this.Continuous.Count > 0;
        }

        public bool ShouldSerializeSet()
        {
            // A null Set or a passed turn leaves "set" out of the JSON.
            return this.Set != null && this.Set.Passed == false;
        }

        public bool ShouldSerializeClockBomb()
        {
            return this.ClockBomb.Count > 0;
        }

        public bool ShouldSerializeResult()
        {
            return this.Result != null;
        }

        /// <summary>
        /// Serializes this turn to indented JSON with the KihuContractResolver, skipping null
        /// values and writing no type names or reference ids.
        /// </summary>
        public void DebugDump()
        {
            var settings = new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
                ContractResolver = new KihuContractResolver(),
            };
            var json = JsonConvert.SerializeObject(this, Formatting.Indented, settings);
        }
    }
}
