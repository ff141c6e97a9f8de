/*
 * Builds the log of one battle as turns are played and turns it into JSON. InitializePvP or
 * InitializePvE sets up the start record, the deck record and empty lists. SetStartTime fixes the
 * clock that every elapsed value is measured from. Each turn begins with SetPreDrawSituation or
 * SetPrePassSituation, which creates the current turn record that the later Set calls write into.
 * Skill calls made during a put go through AddSkillRecord, and a deferred skill candidate is
 * settled in SetPostPutSituation; SetGameResult closes the log with the winner and the clear
 * value.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>戦闘ログ。</summary>
    public partial class BattleRecords
    {
        /// <summary>戦闘ログへの書き込みを行うかのフラグ。</summary>
        public static bool Debugging = false;

        /// <summary>戦闘初期設定。</summary>
        [Newtonsoft.Json.JsonProperty("start")]
        public BattleStartRecordBase Start;

        /// <summary>プレイヤーのデッキ構成・初期手札。</summary>
        [Newtonsoft.Json.JsonProperty("deck")]
        public BattleDeckRecord Deck;

        /// <summary>一手ごとの戦局。</summary>
        [Newtonsoft.Json.JsonProperty("battle")]
        public List<BattleTurnRecord> Battle;

        /// <summary>勝利プレイヤーのUid。NPCの場合は"NPC"になる。</summary>
        [Newtonsoft.Json.JsonProperty("winUid")]
        public string WinUserId;

        /// <summary>戦闘チャットIDと時刻。</summary>
        [Newtonsoft.Json.JsonProperty("bs")]
        public List<BattleChatRecord> BattleStamps;

        /// <summary>クエストの場合、クリア判定。(勝利:1 引き分け:0 敗北:-1)</summary>
        [Newtonsoft.Json.JsonProperty("clear")]
        public int Clear;

        /// <summary>
        /// Turn record that every per-turn Set call writes into; it is replaced at the start of
        /// each draw or pass turn and is the last element of Battle. These underscore-named private
        /// fields are serialized too, so a log restored through the JSON constructor keeps its
        /// in-progress state.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_ctr_")]
        private BattleTurnRecord currentTurnRecord;

        /// <summary>
        /// Keep-type skill held back by SetInvokedSkill; SetPostPutSituation hands it to the turn
        /// record and then clears it, so at most one is pending.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_sc_")]
        private BattleSkillRecord skillCandidate;

        /// <summary>
        /// Local player's region, copied from GameMaster at initialization; SetSkillSummon compares
        /// skill regions against it to tell the player's summons from the opponent's.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_pr_")]
        private Region playersRegion;

        /// <summary>
        /// Battle info given at initialization; its IsHost flag decides the host or guest side for
        /// chats, the winner and skill locations.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_pvpinfo_")]
        private BattleRecordInfo pvpInfo;

        /// <summary>
        /// Origin for all elapsed times; it holds the default DateTime until SetStartTime runs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_st_")]
        private DateTime startTime;

        /// <summary>
        /// UqIds of skills already recorded once; CheckSkillContinued uses it to send repeats of a
        /// keep skill to Continuous, and SetPostPutSituation adds settled candidates to it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_osids_")]
        private HashSet<string> occuredSkillUqIds = new HashSet<string>();

        /// <summary>
        /// Restores every public and underscore-named field from its JSON name, so a log saved
        /// mid-battle can carry on; clear is 0 when absent.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public BattleRecords(
            BattleStartRecordBase start, BattleDeckRecord deck, List<BattleTurnRecord> battle,
            string winUid, List<BattleChatRecord> bs, BattleTurnRecord _ctr_, HashSet<string> _osids_,
            BattleSkillRecord _sc_, Region _pr_, BattleRecordInfo _pvpinfo_, DateTime _st_,
            int clear = 0)
        {
            this.Start = start;
            this.Deck = deck;
            this.Battle = battle;
            this.WinUserId = winUid;
            this.BattleStamps = bs;
            this.currentTurnRecord = _ctr_;
            this.occuredSkillUqIds = _osids_;
            this.skillCandidate = _sc_;
            this.playersRegion = _pr_;
            this.pvpInfo = _pvpinfo_;
            this.startTime = _st_;
            this.Clear = clear;
        }

        /// <summary>
        /// Leaves Start, Deck, Battle and BattleStamps null, so an Initialize method must run
        /// before any turn is recorded.
        /// </summary>
        public BattleRecords()
        {
        }

        /// <summary>
        /// True only when a start record exists and is the PvP kind; ToJson uses this to choose the
        /// contract resolver.
        /// </summary>
        public bool IsPvP() => (this.Start != null && (this.Start is BattleStartRecordPvP));

        /// <summary>PvP戦闘に初期化する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        /// <param name="pvpinfo">PvP情報。</param>
        /// <param name="boardId">譜面エディットから渡される譜面ID。</param>
        public void InitializePvP(GameMaster gameMaster, BattleRecordInfo pvpinfo, string boardId)
        {
            // The info is stored first because the start and deck records below are built from
            // this field.
            this.pvpInfo = pvpinfo;
            this.Start = new BattleStartRecordPvP(gameMaster, this.pvpInfo, boardId);
            // PvP passes no helper card to the deck record, unlike InitializePvE.
            this.Deck = new BattleDeckRecord(gameMaster, this.pvpInfo, null);
            this.Battle = new List<BattleTurnRecord>();
            this.BattleStamps = new List<BattleChatRecord>();
            this.playersRegion = gameMaster.PlayersRegion;
        }

        /// <summary>PvE戦闘に初期化する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        /// <param name="pvpinfo">戦闘情報。</param>
        /// <param name="boardId">譜面エディットから渡される譜面ID。</param>
        public void InitializePvE(GameMaster gameMaster, BattleRecordInfo pvpinfo, string boardId, IBattleCard helper)
        {
            this.pvpInfo = pvpinfo;
            this.Start = new BattleStartRecordPvE(gameMaster, this.pvpInfo, boardId);
            this.Deck = new BattleDeckRecord(gameMaster, this.pvpInfo, helper);
            this.Battle = new List<BattleTurnRecord>();
            this.BattleStamps = new List<BattleChatRecord>();
            this.playersRegion = gameMaster.PlayersRegion;
        }

        /// <summary>戦闘開始時刻を設定する。</summary>
        public void SetStartTime()
        {
            // Uses local time; every elapsed value is DateTime.Now minus this, truncated to whole
            // milliseconds, e.g. an event 12.34 s later is recorded as 12340.
            this.startTime = DateTime.Now;
        }

        /// <summary>ドロー直前の盤面状況を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        public void SetPreDrawSituation(GameMaster gameMaster)
        {
            // Opens a new turn: the snapshot is taken before the draw and appended to Battle, and
            // later calls in the same turn change this same object through currentTurnRecord.
            this.currentTurnRecord = new BattleTurnRecord(gameMaster, this.Deck, this.pvpInfo);
            this.Battle.Add(this.currentTurnRecord);
        }

        /// <summary>ドローしたカードを設定する。</summary>
        public void SetDrawnCard(IBattleCard card)
        {
            // Writes into the record opened by SetPreDrawSituation, so that call must come first
            // in the turn.
            this.currentTurnRecord.SetDrawnCard(card);
            // The draw time is measured from the battle start, not from the start of the turn.
            int elapsed = (int)((DateTime.Now - this.startTime).TotalMilliseconds);
            this.currentTurnRecord.SetDrawTime(elapsed);
        }

        /// <summary>カード設置直前の盤面状況を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        /// <param name="modelVisitor">記録対象カードのModelVisitor。</param>
        public void SetPrePutSituation(GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            // Snapshot before the card is placed; SetPostPutSituation later completes the same
            // turn record.
            this.currentTurnRecord.SetPrePutSituation(gameMaster, modelVisitor, this.Deck);
        }

        /// <summary>カード設置直後の盤面状況を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        /// <param name="modelVisitor">記録対象カードのModelVisitor。</param>
        /// <param name="col">設置位置X。</param>
        /// <param name="row">設置位置Y。</param>
        public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int col, int row)
        {
            int elapsed = (int)((DateTime.Now - this.startTime).TotalMilliseconds);
            // Within this method the put result is written first, then the placed card's buff
            // skills, then the pending candidate.
            this.currentTurnRecord.SetPostPutSituation(gameMaster, modelVisitor, col, row, this.Deck, elapsed);
            ProcessBuffAndDebuffSkills(modelVisitor.Card, gameMaster.CurrentRegion, modelVisitor.BuffRegistry);

            if (this.skillCandidate != null)
            {
                // The candidate's UqId is remembered only when the turn record accepts it, so
                // CheckSkillContinued treats later firings of that skill as continuing; a rejected
                // candidate is dropped all the same.
                if (this.currentTurnRecord.ProcessSkillCandidate(this.skillCandidate))
                {
                    this.occuredSkillUqIds.Add(this.skillCandidate.UqId);
                }
                this.skillCandidate = null;
            }

            if (Debugging)
            {
                // Debugging is static, so it turns dumping on for every BattleRecords instance.
                this.currentTurnRecord.DebugDump();
            }
        }

        public void SetPlayerChat(string id)
        {
            // A chat from the local player is on the host side exactly when the player is the
            // host.
            bool isHostChat = this.pvpInfo.IsHost;
            this.SetChat(id, isHostChat);
        }

        public void SetOpponentChat(string id)
        {
            // The opponent is on the host side when the local player is not, e.g. a guest player's
            // opponent chats as host.
            bool isHostChat = !this.pvpInfo.IsHost;
            this.SetChat(id, isHostChat);
        }

        private void SetChat(string id, bool isHostChat)
        {
            int elapsed = (int)((DateTime.Now - this.startTime).TotalMilliseconds);
            // Chats are appended in call order, each with its elapsed time since SetStartTime.
            BattleChatRecord chat = new BattleChatRecord(isHostChat, id, elapsed);
            this.BattleStamps.Add(chat);
        }

        /// <summary>(PvE戦闘時)譜面リトライ回数を設定する。</summary>
        public void SetTryCount(int tryCount)
        {
            // Only a PvE start record has a try count; for PvP or a null Start the call does
            // nothing.
            var pve = this.Start as BattleStartRecordPvE;
            if (pve != null)
            {
                pve.TryCount = tryCount;
            }
        }

        /// <summary>戦闘結果を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        public void SetGameResult(GameMaster gameMaster)
        {
            BattleResult result = gameMaster.Battle.Result;
            bool isHost = this.pvpInfo.IsHost;
            // Start decides the winner id: the PvP record uses the host or guest id, the PvE
            // record the player id or "NPC".
            this.WinUserId = this.Start.GetWinUserId(isHost, result);

            // IsWinOrClear is tested before IsLose, so it takes priority; any other outcome, such
            // as a draw, gives 0.
            if (gameMaster.Battle.IsWinOrClear)
            {
                this.Clear = 1;
            }
            else if (gameMaster.Battle.IsLose)
            {
                this.Clear = -1;
            }
            else
            {
                this.Clear = 0;
            }

            if (Debugging)
            {
                string json = this.ToJson();
            }
        }

        /// <summary>
        /// Turns the buffs held by the card just placed into records for the current turn; a card
        /// with no entry in the registry adds nothing.
        /// </summary>
        private void ProcessBuffAndDebuffSkills(IBattleCard card, Region currentRegion, BuffRegistry buffRegistry)
        {
            var dic = buffRegistry.GetBuffDic(card.UqId);
            if (dic == null)
            {
                return;
            }

            foreach (var pair in dic)
            {
                var skill = pair.Key;
                float buff = pair.Value;

                // A skill whose definition name starts with "PRE_" gets no record of its own; only
                // its rate is stored under its UqId on the turn's Set.
                var isPredator = skill.SkillDef.Name.StartsWith("PRE_");
                if (isPredator)
                {
                    this.currentTurnRecord.Set.SetPredationBuffRate(skill.UqId, buff);
                }
                else
                {
                    BattleSkillRecord skillRecord = new BattleSkillRecord(skill, this.Deck);
                    skillRecord.Buff = buff;

                    // A skill from the region whose turn it is goes through the normal routing;
                    // one from the other region is filed as the opponent's ongoing effect.
                    if (skill.Region == currentRegion)
                    {
                        this.AddSkillRecord(skill, skillRecord);
                    }
                    else
                    {
                        // 相手の永続AuraスキルをContinuousに記録する。
                        this.currentTurnRecord.AddOpponentContinuousOrAuraSkillRecord(skill, skillRecord);
                    }
                }
            }
        }

        /// <summary>パス直前の盤面状況を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        public void SetPrePassSituation(GameMaster gameMaster)
        {
            // A pass opens its own turn record just as a draw does, so a pass also adds one entry
            // to Battle.
            this.currentTurnRecord = new BattleTurnRecord(gameMaster, this.Deck, this.pvpInfo);
            this.Battle.Add(this.currentTurnRecord);
            this.currentTurnRecord.SetPrePassSituation();
        }

        /// <summary>パスする場合のカードモデル情報を記録する。</summary>
        /// <param name="gameMaster">ゲーム情報。</param>
        /// <param name="modelVisitor">記録対象カードのModelVisitor。</param>
        public void SetPostPassSituation(GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            // Completes the record opened by SetPrePassSituation.
            this.currentTurnRecord.SetPostPassSituation(gameMaster, modelVisitor, this.Deck);
        }

        /// <summary>はてなセルによる配置結果を記録する。</summary>
        public void SetQuestionCellResult(ILocation location, Reason reason)
        {
            // Stored on the current turn record, so it belongs to whichever turn was opened last.
            this.currentTurnRecord.SetQuestionCellResult(location, reason);
        }
    }
}
