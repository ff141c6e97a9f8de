/*
 * Models one cell of a Reversi-style battle board: the side occupying it (Region), the card placed
 * on it, a corner flag, and an optional tribe bonus or special effect together with the side that
 * owns that effect. One constructor takes a column and row, and the other takes a ready Location
 * and is the one Json.NET uses to deserialize. After deserialization, FixReference swaps the
 * cell's card for the instance with the same unique ID in a shared list. Changing Region clears
 * the card, so a card must be set after the region. IsMatch filters empty cells against a CellKind
 * when a skill looks for target cells.
 */
using Newtonsoft.Json;
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class GameBoardCellModel : ICell, ILocation
    {
        /// <summary>
        /// Returned by CardID and CardUqID when the cell holds no card, so callers compare strings
        /// rather than test for null.
        /// </summary>
        public static readonly string NO_CARD_CELL_ID = "NO_CARD_CELL_ID";

        /// <summary>
        /// Backing field for Region; Equals reads it directly, so an override of the Region
        /// property does not affect equality.
        /// </summary>
        private Region region;

        /// <summary>
        /// Region is assigned before Card because the Region setter clears Card whenever the value
        /// changes; in the other order the passed card could be lost.
        /// </summary>
        public GameBoardCellModel(Region region, int col, int row, Tribe tribeBonus = Tribe.UNKNOWN, IBattleCard card = null,
                                  bool isCorner = false, SpecialCellType specialCellType = SpecialCellType.UNKNOWN, Region specialCellOwner = Region.BOTH, int presetCharacterIndex = 0)
        {
            this.Region = region;
            this.TribeBonus = tribeBonus;
            this.Card = card;
            this.Location = new Common.Interfaces.Location(col, row);
            this.IsCorner = isCorner;

            // マス目効果
            this.SpecialCellType = specialCellType;
            // マス目効果の所有者
            this.SpecialCellOwner = specialCellOwner;

            this.PresetCharacterIndex = presetCharacterIndex; // 思念(背景キャラ)
        }

        /// <summary>
        /// Json.NET matches these parameter names to the serialized property names. Location is
        /// used as given instead of being rebuilt from a column and row.
        /// </summary>
        [JsonConstructor]
        public GameBoardCellModel(Region region, ILocation location, bool isCorner, Tribe tribeBonus, IBattleCard card, SpecialCellType specialCellType, Region specialCellOwner, int presetCharacterIndex)
        {
            this.Region = region;
            this.TribeBonus = tribeBonus;
            this.Card = card;
            this.Location = location;
            this.IsCorner = isCorner;

            // マス目効果
            this.SpecialCellType = specialCellType;
            // マス目効果の所有者
            this.SpecialCellOwner = specialCellOwner;

            this.PresetCharacterIndex = presetCharacterIndex; // 思念(背景キャラ)
        }

        public override string ToString()
        {
            return string.Format("GameBoardCellModel ({0},{1}) {2} tribeBonus:{3} cardID:{4} isCorner:{5}",
                Col, Row, Region, TribeBonus, CardID, IsCorner);
        }

        public virtual string ToDebugString2()
        {
            if (!String.IsNullOrEmpty(this.CardID))
            {
                return CardID;
            }
            else
            {
                return IsEmpty ? "・" : BattleUtils.RegionToSymbol(this.Region);
            }
        }

        /// <summary>
        /// Tribe bonus has priority over special effect, then empty, then region, so a cell with
        /// both a bonus and an effect shows only the tribe symbol.
        /// </summary>
        public virtual string ToDebugString()
        {
            if (this.TribeBonus != Tribe.UNKNOWN)
            {
                return BattleUtils.TribeToSymbol(this.TribeBonus);
            }
            else if (this.SpecialCellType != SpecialCellType.UNKNOWN)
            {
                return BattleUtils.SpecialToSymbol(this.SpecialCellType);
            }
            else if (IsEmpty)
            {
                return "･";
            }
            else
            {
                return BattleUtils.RegionToSymbol(this.Region);
            }

        }

        /// <summary>
        /// Location is rebuilt from Col and Row, but the Card reference is shared with the
        /// original. It survives the copy because the constructor sets Region before Card.
        /// </summary>
        public virtual ICell Clone()
        {
            return new GameBoardCellModel(Region, Col, Row, TribeBonus, Card, IsCorner, SpecialCellType, SpecialCellOwner, PresetCharacterIndex);
        }

        /// <summary>
        /// Looks up the card in allCards by UqId and keeps the current object when nothing matches,
        /// so after deserialization the cell can point at the same card instance as the rest of the
        /// battle state.
        /// </summary>
        public void FixReference(System.Collections.Generic.IEnumerable<IBattleCard> allCards)
        {
            if (Card != null)
            {
                Card = allCards.FirstOrDefault((card) => card.UqId == Card.UqId) ?? Card;
            }
        }

        /// <summary>
        /// Only constructors and subclasses can replace the location.
        /// </summary>
        public ILocation Location
        {
            get;
            protected set;
        }

        public bool IsCorner
        {
            get;
            set;
        }        

        [JsonIgnore()]
        public int Col
        {
            get
            {
                return Location.Col;
            }
        }

        [JsonIgnore()]
        public int Row
        {
            get
            {
                return Location.Row;
            }
        }

        public Tribe TribeBonus
        {
            get;
            set;
        }

        public SpecialCellType SpecialCellType
        {
            get;
            set;
        }

        public Region SpecialCellOwner
        {
            get;
            set;
        }

        /// <summary>
        /// Counts every tribe bonus other than UNKNOWN, including ALL.
        /// </summary>
        [JsonIgnore()]
        public bool IsBuffCell
        {
            get
            {
                return TribeBonus != Tribe.UNKNOWN;
            }
        }

        /// <summary>
        /// Both damage variants count as a damage cell.
        /// </summary>
        [JsonIgnore()]
        public bool IsDmgCell
        {
            get
            {
                return SpecialCellType == SpecialCellType.DMG_A || SpecialCellType == SpecialCellType.DMG_B;
            }
        }

        [JsonIgnore()]
        public bool IsHealCell
        {
            get
            {
                return SpecialCellType == SpecialCellType.HEAL;
            }
        }

        [JsonIgnore()]
        public bool IsSAvoidCell
        {
            get
            {
                return SpecialCellType == SpecialCellType.SAVOID;
            }
        }
        [JsonIgnore()]
        public bool IsQuestionCell
        {
            get
            {
                return SpecialCellType == SpecialCellType.QUESTION;
            }
        }

        /// <summary>
        /// 思念(背景キャラ)
        /// </summary>
        public int PresetCharacterIndex
        {
            get;
            set;
        }

        /// <summary>
        /// A tribe bonus and a special effect never coexist through these three methods: setting
        /// one resets the other to UNKNOWN.
        /// </summary>
        public void ChangeSpecialCellType(SpecialCellType special, Region owner)
        {
            SpecialCellType = special;
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellOwner = owner;
        }

        public void ChangeTribeBonus(Tribe tribe, Region owner)
        {
            TribeBonus = tribe;
            SpecialCellType = SpecialCellType.UNKNOWN;
            SpecialCellOwner = owner;
        }

        /// <summary>
        /// Owner returns to BOTH, the same value the first constructor uses by default.
        /// </summary>
        public void RemoveTribeBonusAndSpeciaCellType()
        {
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellType = SpecialCellType.UNKNOWN;
            SpecialCellOwner = Region.BOTH;
        }

        /// <summary>
        /// A cell that is occupied never matches. Otherwise the flags are tested in stages: any,
        /// random, corner and empty decide or reject first, then one owner filter, then the first
        /// type flag that is set. Example: with skillRegion BLACK and a kind whose IsEnemyOnly and
        /// IsHeal flags are set, a cell matches only if it is empty, its owner equals
        /// InvertRegion(BLACK), and it is a heal cell.
        /// </summary>
        public virtual bool IsMatch(CellKind kind, Region skillRegion)
        {
            if (!IsEmpty)
            {
                return false;
            }

            if (kind.IsAny)
            {
                return true;
            }

            if (kind.IsRandom)
            {
                // ランダムは現状、処理しないので
                return false;
            }

            // The corner kind is decided by the corner flag alone; owner and type filters are not
            // reached.
            if (kind.IsCorner)
            {
                return IsCorner;
            }

            // The empty kind rejects cells with any bonus or effect but does not return true here;
            // it falls through to the owner and type checks.
            if (kind.IsEmpty)
            {
                if (IsBuffCell || SpecialCellType != SpecialCellType.UNKNOWN)
                {
                    // 特殊なマスがあるので、検索でヒットしない。
                    return false;
                }
            }

            // Only the first owner flag set among self, enemy, private and public is applied.
            // Private accepts an owner of BLACK or WHITE and rejects BOTH; public accepts only
            // BOTH.
            if (kind.IsSelfOnly)
            {
                // 効果発動者のマス目にのみ含まれていること
                if (skillRegion != SpecialCellOwner)
                {
                    return false;
                }
            }
            else if (kind.IsEnemyOnly)
            {
                // 効果発動者の相手マス目にのみ含まれていること
                if (BattleUtils.InvertRegion(skillRegion) != SpecialCellOwner)
                {
                    return false;
                }
            }
            else if (kind.IsPrivate)
            {
                // プレイヤー(先手 or 後手)のみの祝福に含まれていること。
                if (SpecialCellOwner != Region.BLACK && SpecialCellOwner != Region.WHITE)
                {
                    return false;
                }
            }
            else if (kind.IsPublic)
            {
                // 両者に適応される祝福に含まれている
                if (SpecialCellOwner != Region.BOTH)
                {
                    return false;
                }
            }

            // The first type flag that is set decides the result, so the order of these checks
            // matters when a kind sets several flags.
            if (kind.IsSpecial)
            {
                return IsBuffCell || IsDmgCell || IsHealCell || IsSAvoidCell || IsQuestionCell;
            }

            if (kind.IsBuff)
            {
                return IsBuffCell;
            }

            if (kind.IsCharaBuff)
            {
                return TribeBonus == Tribe.ALL;
            }

            // The tribe kind covers only the three named tribes; a bonus of ALL is matched by the
            // chara-buff kind instead.
            if (kind.IsTribe)
            {
                return TribeBonus == Tribe.GOD || TribeBonus == Tribe.DEMON || TribeBonus == Tribe.DRAGON;
            }

            if (kind.IsGod)
            {
                return TribeBonus == Tribe.GOD;
            }
            if (kind.IsDemon)
            {
                return TribeBonus == Tribe.DEMON;
            }
            if (kind.IsDragon)
            {
                return TribeBonus == Tribe.DRAGON;
            }

            if (kind.IsDmg)
            {
                return IsDmgCell;
            }

            if (kind.IsDmgA)
            {
                return SpecialCellType == SpecialCellType.DMG_A;
            }

            if (kind.IsDmgB)
            {
                return SpecialCellType == SpecialCellType.DMG_B;
            }


            if (kind.IsHeal)
            {
                return IsHealCell;
            }

            if (kind.IsSAvoid)
            {
                return IsSAvoidCell;
            }

            if (kind.IsQuestion)
            {
                return IsQuestionCell;
            }

            // Reached when no type flag is set, for example a kind with only the self-only flag,
            // so any empty cell that passed the owner filter matches.
            return true;
        }

        [JsonIgnore()]
        public bool IsEmpty
        {
            get
            {
                return Region == Region.UNKNOWN;
            }
        }

        /// <summary>
        /// Assigning a different side drops the card, leaving the cell without a card until
        /// RegisterCard is called; assigning the same side keeps it.
        /// </summary>
        public virtual Region Region
        {
            get
            {
                return region;
            }
            set
            {
                if (region != value)
                {
                    region = value;
                    Card = null;
                }

            }
        }

        public virtual void RegisterCard(IBattleCard card)
        {
            Card = card;
        }

        /// <summary>
        /// Besides the constructors, the card changes only through RegisterCard, FixReference and
        /// the Region setter.
        /// </summary>
        public IBattleCard Card
        {
            get;
            private set;
        }
 
        [JsonIgnore()]
        public bool HasCard
        {
            get
            {
                return Card != null;
            }
        }

        [JsonIgnore()]
        public string CardID
        {
            get
            {
                return HasCard ? Card.Id : NO_CARD_CELL_ID;
            }
        }

        [JsonIgnore()]
        public Tribe CardTribe
        {
            get
            {
                return HasCard ?  Card.Tribe : Tribe.UNKNOWN;
            }
        }

        [JsonIgnore()]
        public string CardUqID
        {
            get
            {
                return HasCard ? Card.UqId : NO_CARD_CELL_ID;
            }
        }


        /// <summary>
        /// Uses only position and tribe bonus, a subset of the fields Equals compares, so equal
        /// cells hash alike. Example: for column 2 and row 3, ((17*23+2)*23+3)*23 gives 207966, to
        /// which the tribe bonus hash is added.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.Col;
            hash = hash * 23 + this.Row;
            hash = hash * 23 + this.TribeBonus.GetHashCode();
            return hash;
        }

        /// <summary>
        /// When the other cell has a card, the comparison is delegated to
        /// other.Card.Equals(this.Card); otherwise both must lack a card. Special effect, owner,
        /// corner flag and preset character index are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            var other = obj as GameBoardCellModel;
            if (other == null) { return false; }

            return other.Region == this.region && other.Col == this.Col && other.Row == this.Row
                && other.TribeBonus == this.TribeBonus && (other.HasCard ? other.Card.Equals(this.Card) : other.HasCard == this.HasCard);
        }


    }
}
