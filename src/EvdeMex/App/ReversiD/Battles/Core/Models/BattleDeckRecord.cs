/*
 * Records both sides' decks for a battle, laid out as host and guest, and keeps maps from each
 * card's unique id to a short index string that other records use to name cards. Main deck cards
 * get plain positions such as "0" or "1", while summoned cards get "slot-count" strings added
 * later through AddSummonCardIndex. Every lookup first passes the id through
 * BattleRecords.ValidateUqId and throws KeyNotFoundException when the id is in neither map, so
 * summons must be registered before their indices are asked for. The private maps are written
 * under underscore names and fed back through the JSON constructor.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleDeckRecord
    {
        [JsonProperty("h")]
        public BattleCardRecord[] Host;

        [JsonProperty("hs")]
        public BattleCardRecord[] HostSummon;

        [JsonProperty("g")]
        public BattleCardRecord[] Guest;

        [JsonProperty("gs")]
        public BattleCardRecord[] GuestSummon;

        [JsonProperty("_helper_")]
        public BattleCardRecord Helper;

        [JsonProperty("_pcimap_")]
        private Dictionary<string, string> playerCardIndexMap;

        [JsonProperty("_ecimap_")]
        private Dictionary<string, string> enemyCardIndexMap;

        [JsonProperty("_pscimap_")]
        private Dictionary<string, string> playerSummonCardIndexMap;

        [JsonProperty("_escimap_")]
        private Dictionary<string, string> enemySummonCardIndexMap;

        [JsonProperty("_psccmap_")]
        private Dictionary<string, int> playerSummonCardCountMap;

        [JsonProperty("_esccmap_")]
        private Dictionary<string, int> enemySummonCardCountMap;

        [JsonProperty("_pvpInfo_")]
        private BattleRecordInfo pvpInfo = null;

        /// <summary>
        /// Null summon arrays become empty so ShouldSerializeHostSummon and
        /// ShouldSerializeGuestSummon can read Length without a null check.
        /// </summary>
        [JsonConstructor]
        public BattleDeckRecord(BattleCardRecord[] h, BattleCardRecord[] hs, BattleCardRecord[] g, BattleCardRecord[] gs, Dictionary<string, string> _pcimap_, Dictionary<string, string> _ecimap_, Dictionary<string, string> _pscimap_, Dictionary<string, string> _escimap_, Dictionary<string, int> _psccmap_, Dictionary<string, int> _esccmap_, BattleRecordInfo _pvpInfo_, BattleCardRecord helper)
        {
            this.Host = h;
            this.HostSummon = hs != null ? hs : new BattleCardRecord[0];
            this.Guest = g;
            this.GuestSummon = gs != null ? gs : new BattleCardRecord[0];
            this.playerCardIndexMap = _pcimap_;
            this.enemyCardIndexMap = _ecimap_;
            this.playerSummonCardIndexMap = _pscimap_;
            this.enemySummonCardIndexMap = _escimap_;
            this.playerSummonCardCountMap = _psccmap_;
            this.enemySummonCardCountMap = _esccmap_;
            this.pvpInfo = _pvpInfo_;
            this.Helper = helper;
        }

        /// <summary>
        /// pvpinfo must be non-null because its IsHost decides which side is stored as host; helper
        /// may be null.
        /// </summary>
        public BattleDeckRecord(GameMaster gameMaster, BattleRecordInfo pvpinfo, IBattleCard helper)
        {
            this.pvpInfo = pvpinfo;

            // One record per card in AllCards order, which is the order the index maps below
            // number them in.
            BattleCardRecord[] p = (from card in gameMaster.PlayersDeck.AllCards select new BattleCardRecord(card)).ToArray<BattleCardRecord>();
            BattleCardRecord[] e = (from card in gameMaster.OpponentsDeck.AllCards select new BattleCardRecord(card)).ToArray<BattleCardRecord>();
            BattleCardRecord[] pSummons = CollectSummonCardRecords(gameMaster.PlayersDeck.AllCards);
            BattleCardRecord[] eSummons = CollectSummonCardRecords(gameMaster.OpponentsDeck.AllCards);
            // The local player's deck is the host's when the local side hosts; otherwise the
            // opponent's deck is stored as host.
            if (pvpInfo.IsHost)
            {
                this.Host = p;
                this.HostSummon = pSummons;
                this.Guest = e;
                this.GuestSummon = eSummons;
            }
            else
            {
                this.Host = e;
                this.HostSummon = eSummons;
                this.Guest = p;
                this.GuestSummon = pSummons;
            }

            // ToDictionary runs the value selector once per card in order, so the shared counter
            // yields "0", "1", "2" and so on; a repeated UqId makes it throw.
            int index = 0;
            this.playerCardIndexMap = p.ToDictionary(card => card.UqId, card => (index++).ToString());
            index = 0;
            this.enemyCardIndexMap = e.ToDictionary(card => card.UqId, card => (index++).ToString());

            index = 0;
            // Summon records are keyed by CharaId, which CollectSummonCardRecords keeps unique.
            this.playerSummonCardIndexMap = pSummons.ToDictionary(card => card.CharaId, card => (index++).ToString());
            index = 0;
            this.enemySummonCardIndexMap = eSummons.ToDictionary(card => card.CharaId, card => (index++).ToString());

            // Every summon type starts at count 0, and AddSummonCardIndex advances it once per
            // summoned instance.
            this.playerSummonCardCountMap = pSummons.ToDictionary(card => card.CharaId, card => 0);
            this.enemySummonCardCountMap = eSummons.ToDictionary(card => card.CharaId, card => 0);

            if (helper != null) this.Helper = new BattleCardRecord(helper);
        }

        private BattleCardRecord[] CollectSummonCardRecords(List<IBattleCard> cards)
        {
            List<BattleCardRecord> summonCards = new List<BattleCardRecord>();
            foreach (IBattleCard card in cards)
            {
                // Skill_Primary and Skill_Secondary are read without null checks, and the
                // secondary skill is only looked at when the primary one has no summon; the first
                // card naming a summon character wins.
                if (card.Skill_Primary.Summon != null)
                {
                    int count = summonCards.Where(c => c.CharaId == card.Skill_Primary.Summon.Id).Count();
                    if (count == 0)
                    {
                        // The summon is cast through object with as, so a summon that is not an
                        // IBattleCard passes null and yields a default record.
                        summonCards.Add(new BattleCardRecord((object)card.Skill_Primary.Summon as IBattleCard));
                    }
                }
                else if (card.Skill_Secondary.Summon != null)
                {
                    int count = summonCards.Where(c => c.CharaId == card.Skill_Secondary.Summon.Id).Count();
                    if (count == 0)
                    {
                        summonCards.Add(new BattleCardRecord((object)card.Skill_Secondary.Summon as IBattleCard));
                    }
                }
            }
            return summonCards.ToArray();
        }

        /// <summary>
        /// Builds the summoned card's index from its type's slot and the number of that type
        /// summoned so far: a type at slot "1" summoned for the third time gets "1-2". cardId must
        /// be a summon type known for that side.
        /// </summary>
        public void AddSummonCardIndex(string cardId, string uqId, bool isPlayersCard)
        {
            uqId = BattleRecords.ValidateUqId(uqId);
            if (isPlayersCard)
            {
                var cardIndex = playerSummonCardIndexMap[cardId];
                var count = playerSummonCardCountMap[cardId];
                // The count advances even when the uqId is already mapped, and in that case the
                // earlier index is kept.
                playerSummonCardCountMap[cardId]++;
                var index = cardIndex + "-" + count;
                if (playerCardIndexMap.ContainsKey(uqId))
                {
                }
                else
                {
                    playerCardIndexMap.Add(uqId, index);
                }
            }
            else
            {
                var cardIndex = enemySummonCardIndexMap[cardId];
                var count = enemySummonCardCountMap[cardId];
                enemySummonCardCountMap[cardId]++;
                var index = cardIndex + "-" + count;
                if (enemyCardIndexMap.ContainsKey(uqId))
                {
                }
                else
                {
                    enemyCardIndexMap.Add(uqId, index);
                }
            }
        }

        /// <summary>
        /// Summon indices contain "-" and deck indices never do; an id missing from the player map
        /// is looked up in the enemy map and throws if absent there too.
        /// </summary>
        public bool CheckIsSummonedUqId(string uqId)
        {
            uqId = BattleRecords.ValidateUqId(uqId);
            string index = String.Empty;
            if (playerCardIndexMap.ContainsKey(uqId))
            {
                index = playerCardIndexMap[uqId];
            }
            else
            {
                index = enemyCardIndexMap[uqId];
            }
            return !(index.IndexOf("-") == -1);
        }

        public string GetCardIndex(string uqId, bool isPlayersCard)
        {
            uqId = BattleRecords.ValidateUqId(uqId);
            return isPlayersCard ? playerCardIndexMap[uqId] : enemyCardIndexMap[uqId];
        }

        public string GetCardIndex(string uqId)
        {
            uqId = BattleRecords.ValidateUqId(uqId);
            return playerCardIndexMap.ContainsKey(uqId) ? playerCardIndexMap[uqId] : enemyCardIndexMap[uqId];
        }

        /// <summary>
        /// Player-side cards are host cards exactly when the local side hosts, so the answer flips
        /// with pvpInfo.IsHost.
        /// </summary>
        public bool IsCardHost(string uqId)
        {
            uqId = BattleRecords.ValidateUqId(uqId);
            bool isHost = pvpInfo.IsHost;
            return playerCardIndexMap.ContainsKey(uqId) ? isHost : !isHost;
        }

        /// <summary>
        /// Collects the backstage of the side on turn plus the drawn card, drops the one card left
        /// unlocked, and returns their indices; nonLockedCard must not be null.
        /// </summary>
        public string[] GetLockedCardIndices(IBattleCard nonLockedCard, IBattleCard drawnCard, BattleStatusRecord status, bool isHostTurn)
        {
            var items = isHostTurn ? status.Host.BackStage : status.Guest.BackStage;
            List<string> lockeredCardUqIds =
                items.Where(cardRecord => cardRecord != null).Select(cardRecord => cardRecord.UqId).ToList();
            if (drawnCard != null) lockeredCardUqIds.Add(drawnCard.UqId);
            var otherUqIds = lockeredCardUqIds.Where(uqId => uqId != nonLockedCard.UqId);
            var indices = otherUqIds.Select(uqId => GetCardIndex(uqId)).ToList();
            // Sorted as strings, so "10" comes before "2".
            indices.Sort();
            return indices.ToArray();
        }

        /// <summary>
        /// Each id must already be mapped on one side; the result is sorted as text like the locked
        /// indices.
        /// </summary>
        public string[] GetConfusedCardIndices(List<string> confusedUqIds)
        {
            
            var indices = confusedUqIds.Select(uqId => GetCardIndex(uqId)).ToList();
            indices.Sort();
            return indices.ToArray();
        }

        /// <summary>
        /// Empty summon arrays are left out of the JSON, and the JSON constructor turns their
        /// absence back into empty arrays.
        /// </summary>
        public bool ShouldSerializeHostSummon()
        {
            return HostSummon.Length > 0;
        }

        public bool ShouldSerializeGuestSummon()
        {
            return GuestSummon.Length > 0;
        }
    }
}
