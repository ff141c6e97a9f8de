/*
 * Captures a snapshot of both players' battle status and stores it by host and guest rather than
 * by local and remote player. BattleStatusRecord decides which GameMaster deck belongs to the host
 * from pvpInfo.IsHost. Each player record holds the back-stage slots, HP, and counts by tribe of
 * the filled board cells in that player's region. Once built, SetCardSkillLocationInfo sends each
 * card's skill location to the side whose turn it is and then to the matching back-stage card,
 * which appends skill-enable and combo-enable entries. Curse and curse-protection lists are
 * attached through setters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleStatusRecord
    {

        [JsonProperty("h")]
        public BattlePlayerStatusRecord Host;

        [JsonProperty("g")]
        public BattlePlayerStatusRecord Guest;

        [JsonConstructor]
        public BattleStatusRecord(BattlePlayerStatusRecord h, BattlePlayerStatusRecord g)
        {
            Host = h;
            Guest = g;
        }

        /// <summary>
        /// The local player's deck becomes Host when IsHost is true and Guest otherwise. Its
        /// isPlayer flag is passed on and picks both the deck-index lookup and the board region.
        /// </summary>
        public BattleStatusRecord(GameMaster gameMaster, BattleDeckRecord deckRecord, BattleRecordInfo pvpInfo)
        {
            var playerDeck = gameMaster.PlayersDeck;
            var opponentDeck = gameMaster.OpponentsDeck;
            if (pvpInfo.IsHost)
            {
                Host = new BattlePlayerStatusRecord(gameMaster, playerDeck, true, deckRecord);
                Guest = new BattlePlayerStatusRecord(gameMaster, opponentDeck, false, deckRecord);

            }
            else
            {
                Host = new BattlePlayerStatusRecord(gameMaster, opponentDeck, false, deckRecord);
                Guest = new BattlePlayerStatusRecord(gameMaster, playerDeck, true, deckRecord);
            }
        }

        /// <summary>
        /// isHostTurn picks the side. isPlayerTurn is passed through for the lookup of combo card
        /// indices.
        /// </summary>
        public void SetCardSkillLocationInfo(GameMaster gameMaster, IBattleCard card, bool isPlayerTurn,
            bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
        {
            if (isHostTurn)
                Host.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
            else
                Guest.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
        }
    }

    public class BattlePlayerStatusRecord
    {
        [JsonProperty("b")]
        public List<BattleBackStageCardRecord> BackStage;

        [JsonProperty("hp")]
        public int Hp;

        [JsonProperty("mhp")]
        public int MaxHp;

        [JsonProperty("cnt")]
        public int Count;

        [JsonProperty("gcnt")]
        public int GodCount;

        [JsonProperty("ecnt")]
        public int EvilCount;

        [JsonProperty("dcnt")]
        public int DragonCount;

        [JsonConstructor]
        public BattlePlayerStatusRecord(List<BattleBackStageCardRecord> b, int hp, int mhp, int cnt, int gcnt, int ecnt, int dcnt)
        {
            BackStage = b;
            Hp = hp;
            MaxHp = mhp;
            Count = cnt;
            GodCount = gcnt;
            EvilCount = ecnt;
            DragonCount = dcnt;
        }

        /// <summary>
        /// Each occupied slot takes the next back-stage entry, and each empty slot becomes null.
        /// Example: Slots [true, false, true] with entries [A, B] give [A, null, B]. The number of
        /// true slots must not exceed the number of entries, or the indexing goes out of range.
        /// </summary>
        public BattlePlayerStatusRecord(GameMaster gameMaster, IDeck deck, bool isPlayer, BattleDeckRecord deckRecord)
        {
            var backStageCardRecords = deck.BackStage.AllEntries.Select(card => new BattleBackStageCardRecord(card, deckRecord, isPlayer)).ToList();
            BackStage = new List<BattleBackStageCardRecord>();
            var backStageCardRecordIndex = 0;
            for (var i = 0; i < deck.BackStage.Slots.Length; i++)
            {
                if (deck.BackStage.Slots[i])
                {
                    BackStage.Add(backStageCardRecords[backStageCardRecordIndex]);
                    backStageCardRecordIndex += 1;
                }
                else
                {
                    BackStage.Add(null);
                }
            }

            Hp = deck.CurrentHP;
            MaxHp = deck.TotalHP;

            var filledCells = gameMaster.Board.FilledCells;
            var playerRegion = isPlayer ? gameMaster.PlayersRegion : gameMaster.OpponentsRegion;
            // Count covers every filled cell in the region, including cells that have no card.
            // Only GOD, DEMON and DRAGON cards add to a tribe count. All counts start at their
            // default of zero.
            filledCells.ToList().ForEach(cell =>
            {
                if (cell.Region == playerRegion)
                {
                    Count++;
                    if(cell.Card == null) return;
                    var tribe = cell.Card.Tribe;
                    switch (tribe)
                    {
                        case Tribe.GOD:
                            GodCount++;
                            break;
                        case Tribe.DEMON:
                            EvilCount++;
                            break;
                        case Tribe.DRAGON:
                            DragonCount++;
                            break;
                    }
                }
            });
        }

        public void SetCardSkillLocationInfo(GameMaster gameMaster, IBattleCard card, bool isPlayerTurn,
            ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
        {
            // Null entries are empty slots and are skipped.
            BackStage.ForEach(backStageCardRecord =>
            {
                if (backStageCardRecord == null)
                    return;
                backStageCardRecord.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn,
                    location, comboLocations, deckRecord);
            });
        }
    }

    public class BattleBackStageCardRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("se")]
        public List<BattleBackStageCardSkillEnableRecord> SkillEnable;

        [JsonProperty("ce")]
        public List<BattleBackStageCardComboEnableRecord> ComboEnable;

        [JsonProperty("l")]
        public string[] Lock;

        [JsonProperty("con")]
        public string[] Confused;

        [JsonProperty("cur")]
        public List<BattleCurseRecord> Curse;

        [JsonProperty("curde")]
        public List<BattleCurseProtectSkillRecord> CurseDefence;

        /// <summary>
        /// -1 means no time. It is restored when "ms" is missing on reading and left out on
        /// writing.
        /// </summary>
        [JsonProperty("ms", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(-1)]
        public int Time = -1;

        [JsonProperty("_uqid_")]
        public string UqId { get; private set; }

        [JsonConstructor]
        public BattleBackStageCardRecord(int ms, string ci, List<BattleBackStageCardSkillEnableRecord> se, List<BattleBackStageCardComboEnableRecord> ce,
            string[] l, string[] con, List<BattleCurseRecord> cur, List<BattleCurseProtectSkillRecord> curde, string _uqid_)
        {
            Time = ms;
            Chara = ci;
            SkillEnable = se;
            ComboEnable = ce;
            Lock = l;
            Confused = con;
            Curse = cur;
            CurseDefence = curde;
            UqId = _uqid_;
        }

        /// <summary>
        /// UqId is kept so that later SetCardSkillLocationInfo calls can find this card.
        /// </summary>
        public BattleBackStageCardRecord(IBattleCard card, BattleDeckRecord deckRecord, bool isPlayer)
        {
            Chara = deckRecord.GetCardIndex(card.UqId, isPlayer);

            if (card != null)
            {
                UqId = card.UqId;
            }
        }

        public BattleBackStageCardRecord() { }

        public void SetTime(int time)
        {
            Time = time;
        }

        /// <summary>
        /// Only the back-stage card whose UqId matches the given card acts. Each call appends one
        /// skill-enable location. A combo entry is added only when comboLocations is non-empty, and
        /// it holds the deck index of the card in each combo cell. Each of those cells must contain
        /// a card. Both lists stay null, and are therefore not written, until the first matching
        /// call.
        /// </summary>
        public void SetCardSkillLocationInfo(GameMaster gameMaster, IBattleCard card, bool isPlayerTurn,
            ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
        {
            if (UqId == null || UqId != card.UqId) return;

            if (SkillEnable == null) SkillEnable = new List<BattleBackStageCardSkillEnableRecord>();
            var skillEnableRecord = new BattleBackStageCardSkillEnableRecord(location);
            SkillEnable.Add(skillEnableRecord);

            if (comboLocations.Count > 0)
            {
                if (ComboEnable == null) ComboEnable = new List<BattleBackStageCardComboEnableRecord>();
                var charaIndices = comboLocations.Select(comboLocation =>
                {
                    var battleCell = gameMaster.Board.GetCellByLocation(comboLocation);
                    var battleCard = battleCell.Card;
                    var cardUqId = battleCard.UqId;
                    var charaIndex = deckRecord.GetCardIndex(cardUqId, isPlayerTurn);
                    return charaIndex;
                }).ToArray();
                var comboEnableRecord = new BattleBackStageCardComboEnableRecord(location, charaIndices);
                ComboEnable.Add(comboEnableRecord);
            }
        }

        public void SetCurse(List<BattleCurseRecord> curseRecords)
        {
            Curse = curseRecords;
        }

        public void SetCurseProtect(List<BattleCurseProtectSkillRecord> curseProtectSkillRecords)
        {
            CurseDefence = curseProtectSkillRecords;
        }

        /// <summary>
        /// -1 is the no-time value, so it is left out.
        /// </summary>
        public bool ShouldSerializeTime()
        {
            return Time != -1;
        }
        public bool ShouldSerializeChara()
        {
            return Chara != null;
        }
        public bool ShouldSerializeSkillEnable()
        {
            return SkillEnable != null;
        }
        public bool ShouldSerializeComboEnable()
        {
            return ComboEnable != null;
        }
        public bool ShouldSerializeLock()
        {
            return Lock != null;
        }
        public bool ShouldSerializeConfused()
        {
            return Confused != null;
        }
        public bool ShouldSerializeCurse()
        {
            return Curse != null;
        }
        public bool ShouldSerializeCurseDefence()
        {
            return CurseDefence != null;
        }
    }

    public class BattleBackStageCardSkillEnableRecord
    {
        [JsonProperty("x")]
        public int X;

        [JsonProperty("y")]
        public int Y;

        [JsonConstructor]
        public BattleBackStageCardSkillEnableRecord(int x, int y)
        {
            X = x;
            Y = y;
        }

        public BattleBackStageCardSkillEnableRecord(ILocation location)
        {
            X = location.Col;
            Y = location.Row;
        }
    }

    public class BattleBackStageCardComboEnableRecord
    {
        [JsonProperty("x")]
        public int X;

        [JsonProperty("y")]
        public int Y;

        [JsonProperty("ci")]
        public string[] Chara;

        [JsonConstructor]
        public BattleBackStageCardComboEnableRecord(int x, int y, string[] ci)
        {
            X = x;
            Y = y;
            Chara = ci;
        }


        public BattleBackStageCardComboEnableRecord(ILocation location, string[] charaIndices)
        {
            X = location.Col;
            Y = location.Row;
            Chara = charaIndices;
        }
    }

    /// <summary>
    /// A curse on a card, together with the card that caused it and the side that card belongs to.
    /// </summary>
    public class BattleCurseRecord
    {
        [JsonProperty("ci")]
        public string Chara;

        [JsonProperty("sow")]
        public string SourceOwner;

        [JsonProperty("sch")]
        public string SourceChara;

        [JsonConstructor]
        public BattleCurseRecord(string ci, string sow, string sch)
        {
            Chara = ci;
            SourceOwner = sow;
            SourceChara = sch;
        }

        public BattleCurseRecord(string chara, string ownerChara, bool isOwnerHost)
        {
            Chara = chara;
            // The owning side is written as "h" for host and "g" for guest.
            SourceOwner = isOwnerHost ? "h" : "g";
            SourceChara = ownerChara;
        }
    }
}
