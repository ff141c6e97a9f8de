/*
 * Holds one card's read-only data, filled either from a SimpleJSON node through Parse, which runs
 * the base class parse first, or by copying another instance field by field. Derived properties
 * turn the stored rarity and flag into simpler categories. The evolution helpers count entries of
 * EvolutionCards whose release time is at or before a time the caller passes in. Equality compares
 * nearly every field, using ReversidUtils helpers for float and double fields, while the hash uses
 * only UqId. CopyAsMutableCardModel hands the data to a MutableCardModel.
 */
using System;
using System.ComponentModel;

using Newtonsoft.Json;

using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Common.Essentials {
    public class ImmutableCardModel : AbstractCard, IMetaCard, ICard {
        public Rarity Rarity { get; protected set; }

        /// <summary>
        /// DefaultValue only describes the default to tools such as serializers and does not set
        /// the property, so a new instance holds null until Parse finds a voice_actor key.
        /// </summary>
        [DefaultValue("")]
        public string VoiceActor { get; protected set; }

        [DefaultValue(false)]
        public bool IsFirstGet { get; protected set; }

        public int Cost { get; protected set; }

        public string RootCardId { get; protected set; }

        public CardFlag Flag { get; protected set; }

        public long SpecialEXP { get; protected set; }

        public long EXP { get; protected set; }

        public float EXPProgress { get; protected set; }

        public long NextLevelEXP { get; protected set; }

        public long CurrentLevelEXP { get; protected set; }

        public double GetTime { get; protected set; }

        public bool IsBusy { get; protected set; }

        public long SalePrice { get; protected set; }

        public long SaleReverseCoin { get; protected set; }

        public ImmutableEvolutionTypeModel [] EvolutionCards { get; protected set; }

        public float BaseEXP { get; protected set; }

        public float CoefficientNeedPowerUpGold { get; protected set; }

        public int ReferenceNo { get; protected set; }

        public EvolutionType CanEvolutionType { get; protected set; }

        public int DeckLimitCount { get; protected set; }

        public EvolutionType EvolutionState { get; protected set; }

        public int HPPlus { get; protected set; }

        public int AttackPlus { get; protected set; }

        public int MaxHP { get; protected set; }

        public int MaxHPPlus { get; protected set; }

        public int MaxAttack { get; protected set; }

        public int MaxAttackPlus { get; protected set; }

        public string NotificationTargetCardId { get; protected set; }

        /// <summary>
        /// True only when a notification target id was parsed; a null id (missing key) and an empty
        /// string both count as no target.
        /// </summary>
        public bool IsNotificationTarget { get { return !string.IsNullOrEmpty(NotificationTargetCardId); } }

        public bool IsNew { get { return Flag == CardFlag.NEW; } }

        public bool IsProtect { get { return Flag == CardFlag.PROTECTED; } }

        public bool HasId { get { return !string.IsNullOrEmpty(Id); } }

        /// <summary>
        /// Groups the numbered rarity steps into letter bands: RATE_1 to RATE_3 give C, RATE_4 and
        /// RATE_5 give B, RATE_6 to RATE_8 give A, and RATE_9 and RATE_10 give S. The _1 variants
        /// map to the plus bands, so RATE_7 gives A but RATE_7_1 gives A_plus. Any Rarity value not
        /// listed here gives UNKNOWN.
        /// </summary>
        public RarityType RarityType {
            get {
                switch (Rarity) {
                case Rarity.RATE_1:
                case Rarity.RATE_2:
                case Rarity.RATE_3:
                    return RarityType.C;
                case Rarity.RATE_4:
                case Rarity.RATE_5:
                    return RarityType.B;
                case Rarity.RATE_6:
                case Rarity.RATE_7:
                case Rarity.RATE_8:
                    return RarityType.A;
                case Rarity.RATE_9:
                case Rarity.RATE_10:
                    return RarityType.S;
                case Rarity.RATE_6_1:
                case Rarity.RATE_7_1:
                case Rarity.RATE_8_1:
                    return RarityType.A_plus;
                case Rarity.RATE_9_1:
                    return RarityType.S_plus;
                default:
                    return RarityType.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Leaves every property at its type default, for example Cost 0, Flag at the enum default
        /// and EvolutionCards null.
        /// </summary>
        public ImmutableCardModel() { }

        public ImmutableCardModel(SimpleJSON.JSONNode json) {
            Parse(json);
        }

        /// <summary>
        /// Copies each field of other. The two skills are cloned, so the copy gets its own skill
        /// objects, and a null skill stays null. EvolutionCards is not cloned: it is the same array
        /// instance as in other.
        /// </summary>
        public ImmutableCardModel(ImmutableCardModel other) {
            this.Id = other.Id;
            this.AssetId = other.AssetId;
            this.RootCardId = other.RootCardId;
            this.UqId = other.UqId;
            this.Name_JP = other.Name_JP;
            Tribe = other.Tribe;
            this.Cost = other.Cost;
            this.ATK = other.ATK;
            this.HP = other.HP;
            this.Level = other.Level;
            this.SpecialEXP = other.SpecialEXP;
            this.Flag = other.Flag;
            this.EXP = other.EXP;
            this.EXPProgress = other.EXPProgress;
            this.NextLevelEXP = other.NextLevelEXP;
            this.CurrentLevelEXP = other.CurrentLevelEXP;
            this.GetTime = other.GetTime;
            this.IsBusy = other.IsBusy;
            this.SalePrice = other.SalePrice;
            this.SaleReverseCoin = other.SaleReverseCoin;
            this.EvolutionCards = other.EvolutionCards;
            this.BaseEXP = other.BaseEXP;
            this.CoefficientNeedPowerUpGold = other.CoefficientNeedPowerUpGold;
            Rarity = other.Rarity;
            CardType = other.CardType;
            this.ReferenceNo = other.ReferenceNo;
            this.IsFirstGet = other.IsFirstGet;
            this.CanEvolutionType = other.CanEvolutionType;
            this.MaxLevel = other.MaxLevel;
            this.DeckLimitCount = other.DeckLimitCount;
            this.CharacterVoice = other.CharacterVoice;
            this.VoiceActor = other.VoiceActor;
            this.HasRichVoice = other.HasRichVoice;
            this.EvolutionState = other.EvolutionState;
            this.HPPlus = other.HPPlus;
            this.AttackPlus = other.AttackPlus;
            this.MaxHP = other.MaxHP;
            this.MaxHPPlus = other.MaxHPPlus;
            this.MaxAttack = other.MaxAttack;
            this.MaxAttackPlus = other.MaxAttackPlus;
            this.NotificationTargetCardId = other.NotificationTargetCardId;

            if (other.Skill_Primary != null) {
                this.Skill_Primary = other.Skill_Primary.Clone();
            }
            if (other.Skill_Secondary != null) {
                this.Skill_Secondary = other.Skill_Secondary.Clone();
            }
        }

        public static ImmutableCardModel InitializeWithJSON(SimpleJSON.JSONNode json) { return new ImmutableCardModel(json); }

        /// <summary>
        /// True when at least one evolution entry is released at now; a null EvolutionCards gives
        /// false.
        /// </summary>
        public bool ExistEvolutionCard(double now) {
            return GetEvolutionCardsCount(now) > 0;
        }

        /// <summary>
        /// Stops at the first entry that is both released at now and of checkType, so an entry of
        /// the right type that is not yet released does not count.
        /// </summary>
        public bool ExistEvolutionCardByType(double now, EvolutionType checkType) {
            if (EvolutionCards == null) {
                return false;
            }

            for (int i = 0, count = EvolutionCards.Length; i < count; i++) {
                if (EvolutionCards[i].WasReleased(now) && EvolutionCards[i].EvoType == checkType) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts released entries only. For example, release times 0, 100 and 500 with now = 100
        /// give 2, because WasReleased includes the boundary.
        /// </summary>
        public int GetEvolutionCardsCount(double now) {
            if (EvolutionCards == null) {
                return 0;
            }

            int numbers = 0;
            for (int i = 0, count = EvolutionCards.Length; i < count; i++) {
                if (EvolutionCards[i].WasReleased(now)) {
                    numbers++;
                }
            }
            return numbers;
        }

        public MutableCardModel CopyAsMutableCardModel() { return new MutableCardModel(this); }

        /// <summary>
        /// Uses only UqId. Cards that Equals treats as equal have equal UqId, so they also get the
        /// same hash.
        /// </summary>
        public override int GetHashCode() {
            return this.UqId.GetHashCode();
        }

        /// <summary>
        /// Compares field by field against any ImmutableCardModel, including subclasses, because
        /// the cast uses as. Skills are compared with their own Equals, and a null skill matches
        /// only null. EvolutionCards is compared by array reference, so a copy-constructed card
        /// matches its source but two separately parsed cards with the same entries do not.
        /// AssetId, RootCardId, DeckLimitCount and VoiceActor are not compared.
        /// </summary>
        public override bool Equals(Object obj) {
            if (obj == null) {
                return false;
            }

            var other = obj as ImmutableCardModel;
            if (other == null) {
                return false;
            }

            return other.Id == Id
                && other.UqId == UqId
                && other.Name_JP == Name_JP
                && other.Tribe == Tribe
                && other.Rarity == Rarity
                && other.Flag == Flag
                && other.Cost == Cost
                && other.Level == Level
                && other.ATK == ATK
                && other.HP == HP
                && other.SpecialEXP == SpecialEXP
                && EvdeMex.App.ReversiD.Common.Essentials.ReversidUtils.IsEqualsDouble(other.GetTime, GetTime)
                && other.EXP == EXP
                && EvdeMex.App.ReversiD.Common.Essentials.ReversidUtils.IsEqualsFloat(other.EXPProgress, EXPProgress)
                && other.CurrentLevelEXP == CurrentLevelEXP
                && other.NextLevelEXP == NextLevelEXP
                && other.IsBusy == IsBusy
                && other.SalePrice == SalePrice
                && other.SaleReverseCoin == SaleReverseCoin
                && (other.Skill_Primary == null ? (object)Skill_Primary == null : other.Skill_Primary.Equals(Skill_Primary))
                && (other.Skill_Secondary == null ? (object)Skill_Secondary == null : other.Skill_Secondary.Equals(Skill_Secondary))
                && other.EvolutionCards == EvolutionCards
                && EvdeMex.App.ReversiD.Common.Essentials.ReversidUtils.IsEqualsFloat(other.BaseEXP, BaseEXP)
                && EvdeMex.App.ReversiD.Common.Essentials.ReversidUtils.IsEqualsFloat(other.CoefficientNeedPowerUpGold, CoefficientNeedPowerUpGold)
                && other.MaxLevel == MaxLevel
                && other.CardType == CardType
                && other.ReferenceNo == ReferenceNo
                && other.IsFirstGet == this.IsFirstGet
                && other.CanEvolutionType == this.CanEvolutionType
                && other.CharacterVoice == this.CharacterVoice
                && other.HasRichVoice == this.HasRichVoice
                && other.EvolutionState == this.EvolutionState
                && other.HPPlus == this.HPPlus
                && other.AttackPlus == this.AttackPlus
                && other.MaxHP == this.MaxHP
                && other.MaxHPPlus == this.MaxHPPlus
                && other.MaxAttack == this.MaxAttack
                && other.MaxAttackPlus == this.MaxAttackPlus
                && other.NotificationTargetCardId == this.NotificationTargetCardId;
        }

        /// <summary>
        /// Runs base.Parse first for the shared fields, then reads this class's keys. Most keys
        /// fall back to a default when absent: 0, null, false, or 1 for
        /// coefficient_need_power_up_gold. The rarity, flag, card_reference_no, is_first_get,
        /// evolution_state and can_evolution_type keys are read without that presence check.
        /// </summary>
        protected override void Parse(SimpleJSON.JSONNode json) {
            base.Parse(json);

            RootCardId = json["root_card_id"] != null ? json["root_card_id"].Value : null;
            Rarity = CommonDefinition.GetRarityByText(json["rarity"].Value);
            Flag = CommonDefinition.GetCardFlagByString(json["flag"].Value);
            Cost = json["cost"] == null ? 0 : json["cost"].AsInt;
            // Read as text and passed to long.Parse rather than AsInt, so values beyond int range
            // are kept; text that is not an integer makes long.Parse throw.
            SpecialEXP = long.Parse(json["special_exp"] != null ? json["special_exp"].Value : "0");
            GetTime = json["get_time"] != null ? json["get_time"].AsDouble : 0;
            EXP = json["exp"] != null ? json["exp"].AsInt : 0;
            // InvariantCulture makes "." the decimal separator whatever the device locale, so
            // "0.25" always gives 0.25.
            EXPProgress = float.Parse(json["exp_progress"] != null ? json["exp_progress"].Value : "0", System.Globalization.CultureInfo.InvariantCulture);
            CurrentLevelEXP = long.Parse(json["curr_level_exp"] != null ? json["curr_level_exp"].Value : "0");
            NextLevelEXP = long.Parse(json["next_level_exp"] != null ? json["next_level_exp"].Value : "0");
            IsBusy = json["is_busy"] != null ? json["is_busy"].AsBool : false;
            SalePrice = long.Parse(json["sale_price"] != null ? json["sale_price"].Value : "0");
            SaleReverseCoin = long.Parse(json["sale_reverse_coin"] != null ? json["sale_reverse_coin"].Value : "0");
            // A missing key gives null, which the evolution helpers treat as having no evolutions.
            EvolutionCards = json["evolution_card"] != null ? ImmutableEvolutionTypeModel.Create(json["evolution_card"].AsArray) : null;
            // base_exp is parsed as a float so that a fractional value in the JSON is kept.
            BaseEXP = float.Parse(json["base_exp"] != null ? json["base_exp"].Value : "0", System.Globalization.CultureInfo.InvariantCulture);
            // Falls back to 1, not 0, when the key is absent.
            CoefficientNeedPowerUpGold = json["coefficient_need_power_up_gold"] == null ? 1f : json["coefficient_need_power_up_gold"].AsFloat;
            MaxLevel = json["max_level"] != null ? json["max_level"].AsInt : 0;
            DeckLimitCount = json["deck_limit_count"] != null ? json["deck_limit_count"].AsInt : 0;
            ReferenceNo = json["card_reference_no"].AsInt;
            IsFirstGet = json["is_first_get"].AsBool;
            // Assigned only when the key is present, so an absent key leaves VoiceActor unchanged
            // (null on a fresh instance).
            if (json["voice_actor"] != null) {
                VoiceActor = json["voice_actor"].Value;
            }
            EvolutionState = CommonDefinition.GetEvolutionTypeByText(json["evolution_state"].Value);
            HPPlus = json["hp_plus"] != null ? json["hp_plus"].AsInt : 0;
            AttackPlus = json["attack_plus"] != null ? json["attack_plus"].AsInt : 0;
            MaxHP = json["max_hp"] != null ? json["max_hp"].AsInt : 0;
            MaxHPPlus = json["max_hp_plus"] != null ? json["max_hp_plus"].AsInt : 0;
            MaxAttack = json["max_attack"] != null ? json["max_attack"].AsInt : 0;
            MaxAttackPlus = json["max_attack_plus"] != null ? json["max_attack_plus"].AsInt : 0;
            NotificationTargetCardId = json["notification_target_card_id"] != null ? json["notification_target_card_id"].Value : null;
            CanEvolutionType = CommonDefinition.GetCanEvolutionType(json["can_evolution_type"].AsArray);
        }

        /// <summary>
        /// Hands a MetaSummonedCardFactory to the base class's shared skill parsing.
        /// </summary>
        protected override void ParseSkills(SimpleJSON.JSONNode json) {
            ParseSkills_Internal(json, new MetaSummonedCardFactory());
        }
    }
}
