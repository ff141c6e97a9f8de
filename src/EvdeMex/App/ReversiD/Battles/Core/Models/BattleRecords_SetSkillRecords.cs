/*
 * Records skill effects in the current turn record and serializes the log. Most Set methods build
 * a BattleSkillRecord carrying one value and pass it to AddSkillRecord. AddSkillRecord chooses the
 * list by whether the skill's card was summoned, is an aura, or is a keep skill firing again. Cell
 * changes and opponent defence, counter and trap records skip that routing and go straight to the
 * turn's Set. SetInvokedSkill either records an effect-less skill at once or holds one as the
 * candidate that SetPostPutSituation settles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public partial class BattleRecords
    {
        /// <summary>スキル効果を記録する。</summary>
        /// <param name="skill">スキル効果。</param>
        public void SetInvokedSkill(ISkill skill)
        {
            string effect = skill.SkillDef.Effect;
            // Clock bombs are matched by definition type before the effect string is read, so a
            // clock bomb is always recorded with an empty effect whatever its Effect value.
            if (skill.SkillDef is ClockBombDef)
            {
                // 時限爆弾
                var skillRecord = new BattleSkillRecord(skill, this.Deck);
                skillRecord.IsEffectEmpty = true;
                this.currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else if (
                effect == "DeBuff" ||
                effect == "Protection" ||
                effect == "Counter" ||
                effect == "LockEntry" ||
                effect == "Confusion" ||
                effect == "Curse" ||
                effect == "DragonScale")
            {
                // デバフ効果、バリア、反撃、ロック、混乱、上記以外の呪い
                var skillRecord = new BattleSkillRecord(skill, this.Deck);
                // The record carries only the empty-effect flag, no value, and is added to the
                // turn immediately.
                skillRecord.IsEffectEmpty = true;
                this.currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else if (skill.SkillDef.Keep)
            {
                // 継続スキル
                if (effect == "SkillParamChanger" || effect == "Buff" || effect == "Penetrate")
                {
                    // 継続スキルはスキル効果記録が付いてから一拍遅らせて記録を行う。対象カードが残り続けるだけのスキルには後から結果が付かないため。
                    BattleSkillRecord skillRecord = new BattleSkillRecord(skill, this.Deck);
                    skillRecord.IsEffectEmpty = true;
                    // A later call before SetPostPutSituation replaces this candidate, so only the
                    // last one reaches the turn record.
                    this.skillCandidate = skillRecord;
                }
            }
        }

        /// <summary>時限爆弾に対する防止スキルが発動したので記録する。</summary>
        /// <param name="skill">スキル効果。</param>
        public void SetInvokedClockBombProtectionSkill(ISkill skill)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.IsEffectEmpty = true;
            // Filed under the clock bomb entry rather than as a separate skill record.
            this.currentTurnRecord.AddSkillRecordToClockBomb(skillRecord);
        }

        /// <summary>スキルの発動先を記録する。※カード単位</summary>
        public void SetCardSkillLocationInfo(GameMaster gameMaster, IBattleCard card, Region region, string path, ILocation location, List<ILocation> comboLocations)
        {
            // Only paths containing "4C" are recorded; any other path leaves the turn record
            // unchanged.
            var canRecord = path.Contains("4C");
            if (canRecord)
            {
                var isPlayer = region == gameMaster.PlayersRegion;
                var isHostSide = this.pvpInfo.IsHost;
                // True when the card's side is the host side: for a host player, a player card
                // gives true and an opponent card false; for a guest player the results swap.
                var isOpponentHost = isPlayer ? isHostSide : !isHostSide;

                this.currentTurnRecord.SetCardSkillLocationInfo(gameMaster, card, isPlayer, isOpponentHost, location, comboLocations, this.Deck);
            }
        }

        /// <summary>
        /// Returns false on the first call for a UqId and remembers it, then true on every later
        /// call, so only a keep skill's first firing becomes a normal record.
        /// </summary>
        private bool CheckSkillContinued(ISkill skill)
        {
            // 継続スキルは複数回発動してしまうのでフィルタリングする。
            string uqid = skill.UqId;
            if (this.occuredSkillUqIds.Contains(uqid))
            {
                return true;
            }

            this.occuredSkillUqIds.Add(uqid);
            return false;
        }

        private void AddSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
        {
            // Summoned-card skills are checked first, so a summoned skill that is also an aura or
            // keep skill never reaches those branches.
            bool isSummoned = this.Deck.CheckIsSummonedUqId(skill.UqId);
            if (isSummoned)
            {
                if (skill.IsPrimary)
                {
                    // 召喚スキルで継続系の場合には直近の召喚スキル効果にContinuousが入っていないか調べてから入れる。
                    if (this.currentTurnRecord.FindAndSetSummonedSkillRecord(skill.UqId, skillRecord))
                    {
                        // 入った場合
                    }
                    else
                    {
                        // No summon record took it, so it is kept as a continuing effect of this
                        // turn.
                        this.currentTurnRecord.Continuous.Add(skillRecord);
                    }
                }
                else
                {
                    this.currentTurnRecord.AddSkillRecord(skillRecord);
                }
            }
            else if (skill.IsAura)
            {
                // Aura records always go to Aura, however often the skill has fired.
                this.currentTurnRecord.Aura.Add(skillRecord);
            }
            else if (skill.IsKeep)
            {
                // Example: a keep skill "k1" that fires on turns 3 and 5 gives a normal record on
                // turn 3 and a Continuous record on turn 5, unless "k1" was already added by a
                // settled candidate, in which case both go to Continuous.
                if (this.CheckSkillContinued(skill))
                {
                    this.currentTurnRecord.Continuous.Add(skillRecord);
                }
                else
                {
                    this.currentTurnRecord.AddSkillRecord(skillRecord);
                }
            }
            else
            {
                this.currentTurnRecord.AddSkillRecord(skillRecord);
            }
        }

        /// <summary>
        /// Each of these methods fills one value field and shares AddSkillRecord's routing; the
        /// drain variant fills both heal and damage.
        /// </summary>
        public void SetSkillHealValue(ISkill skill, int healValue)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillHeal = healValue;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillHealToPoisonValue(ISkill skill, int healToPoisonValue)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillHealToPoison = healToPoisonValue;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillDrainDamage(ISkill skill, int damageValue, int healValue)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillHeal = healValue;
            skillRecord.SkillDamage = damageValue;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillDamage(ISkill skill, int damage)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillDamage = damage;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillPoisonDamage(ISkill skill, int damage)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillPoison = damage;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillPoisonToHealValue(ISkill skill, int poisonToHealValue)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SkillPoisonToHeal = poisonToHealValue;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectAvoid(ISkill skill, List<string> targetUqIds)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            // Target UqIds are stored as deck card indices, in the order given.
            effect.Avoid = targetUqIds.Select((uqid) => { return this.Deck.GetCardIndex(uqid); }).ToArray();
            skillRecord.AltEffect = effect;

            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectRate(ISkill skill, float effectRate)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            effect.Effect = effectRate;
            skillRecord.AltEffect = effect;

            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectCellChange(ISkill skill, List<ModificationInfo> modificationInfos)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            // Each change is tagged with the skill's region, and the record goes straight onto the
            // turn's Set without AddSkillRecord.
            effect.CellChange = modificationInfos.Select((info) => { return new BattleCellChangeRecord(info, skill.Region); }).ToArray();
            skillRecord.AltEffect = effect;

            this.currentTurnRecord.Set.AddSkillRecord(skillRecord);
        }

        public void SetSkillUndead(ISkill skill, SkillTarget target)
        {
            if (this.currentTurnRecord.DoesAlreadyHasSameContinousSkill(skill))
            {
                // 同じ継続スキルを持っている場合は登録しない。
                return;
            }

            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            // Targets other than SELF, ENEMY and BOTH are written as "unknown".
            string targetStr = "unknown";
            if (target == SkillTarget.SELF)
            {
                targetStr = "self";
            }
            else if (target == SkillTarget.ENEMY)
            {
                targetStr = "enemy";
            }
            else if (target == SkillTarget.BOTH)
            {
                targetStr = "both";
            }
            effect.Target = targetStr;
            skillRecord.AltEffect = effect;

            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillSummon(ISkill skill, List<SummonInfo> summonInfos)
        {
            // The side is judged by the region saved at initialization, not by the current turn's
            // region.
            bool isPlayerSide = skill.Region == this.playersRegion;
            foreach (SummonInfo summonInfo in summonInfos)
            {
                // Summoned cards are registered in Deck before the summon and skill records that
                // take Deck are built, and before AddSkillRecord checks Deck for summoned UqIds.
                this.Deck.AddSummonCardIndex(summonInfo.Summoned.Id, summonInfo.Summoned.UqId, isPlayerSide);
            }

            var summonSet = summonInfos.Select(summonInfo => new BattleSummonRecord(summonInfo, this.Deck)).ToArray();
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            skillRecord.SummonSet = summonSet;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillChangeClockCount(ISkill skill, SkillTarget target, List<string> targetUqIds, int turnCount)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            // The effect record converts target, UqIds and turn count using the deck.
            effect.SetClockCountChange(target, targetUqIds, turnCount, this.Deck);
            skillRecord.AltEffect = effect;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillShiftCurse(ISkill skill, SkillTarget target, List<string> disappearingCardUqIds)
        {
            var skillRecord = new BattleSkillRecord(skill, this.Deck);
            var effect = new BattleAltEffectRecord();
            effect.SetShiftCurse(target, disappearingCardUqIds, this.Deck);
            skillRecord.AltEffect = effect;
            this.AddSkillRecord(skill, skillRecord);
        }

        public void ConvertDrainSkillByUndead()
        {
            // Changes records already on the turn's Set instead of adding one.
            this.currentTurnRecord.Set.ConvertDrainSkillByUndead();
        }

        public void SetOpponentSkillProtectValue(ISkill skill, float protectRate)
        {
            // Opponent-side effects use a separate record type and go into the Defence, Counter or
            // Trap lists of the turn's Set, not through AddSkillRecord.
            var skillRecord = new BattleOpponentsSkillRecord(skill, this.Deck);
            skillRecord.Value = protectRate;
            this.currentTurnRecord.Set.Defence.Add(skillRecord);
        }

        public void SetOpponentSkillCounterDamage(ISkill skill, int damage)
        {
            var skillRecord = new BattleOpponentsSkillRecord(skill, this.Deck);
            skillRecord.SkillDamage = damage;
            this.currentTurnRecord.Set.Counter.Add(skillRecord);
        }

        public void SetOpponentSkillTrapDamage(ISkill skill, int damage)
        {
            var skillRecord = new BattleOpponentsSkillRecord(skill, this.Deck);
            skillRecord.SkillDamage = damage;
            this.currentTurnRecord.Set.Trap.Add(skillRecord);
        }

        public void SetOpponentSkillLock(ISkill skill, IBattleCard card)
        {
            this.currentTurnRecord.SetNonLockedCard(card);
        }

        // ここからシリアライズ
        public static string ToJson(object o, bool isPvP)
        {
            // Compact JSON with no reference ids or type names; null members are left out, while
            // members at default values are still written, so zeros and false flags appear.
            var serializerSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling.None,
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include,
                ContractResolver = isPvP ? (Newtonsoft.Json.Serialization.IContractResolver)new KihuContractResolver() : new PvEContractResolver()
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.None, serializerSettings);
            return json;
        }

        public string ToJson()
        {
            // The resolver follows IsPvP, so a log with no Start uses the PvE resolver.
            return BattleRecords.ToJson(this, this.IsPvP());
        }

        /// <summary>
        /// Returns a card UqId without its edit or split suffix; an id matching neither rule comes
        /// back unchanged.
        /// </summary>
        public static string ValidateUqId(string uqId)
        {
            // Every "_conv" is removed and the result returned at once, so "_comp" suffixes are
            // not examined then; e.g. "c12_conv" becomes "c12".
            if (uqId.Contains("_conv"))
            {
                return uqId.Replace("_conv", string.Empty); // カードエディットで編集されたカードのUqId。
            }

            // Group 1 is greedy, so it keeps everything before the last "_comp" plus digit and
            // drops any text after that digit: "c12_comp3" gives "c12", "c12_comp1_comp2" gives
            // "c12_comp1".
            if (System.Text.RegularExpressions.Regex.IsMatch(uqId, @"(^.+)(_comp\d)"))
            {
                // かもかも鍋のカードブーストで分解されているカードのUqId。
                System.Text.RegularExpressions.MatchCollection ms = System.Text.RegularExpressions.Regex.Matches(uqId, @"(^.+)(_comp\d)");
                if (ms.Count > 0)
                {
                    System.Text.RegularExpressions.Match m = ms[0];
                    return m.Groups[1].Value;
                }
            }

            return uqId;
        }
    }
}
