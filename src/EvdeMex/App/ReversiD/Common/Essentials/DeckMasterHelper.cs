using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// Deck masters (deck styles) and the tribes they ask for: a god deck (COMBINATION), demon
    /// deck (CONTROL) or dragon deck (BEATDOWN) holds at least 10 cards of its tribe; a mixed deck
    /// (DECK) holds at least 4 of each of god, demon and dragon.
    /// </summary>
    public static class DeckMasterHelper
    {
        public const int TRIBE_DECK_MIN_COUNT = 10;
        public const int MIXED_DECK_MIN_COUNT = 4;

        private static readonly Tribe[] MIXED_TRIBES = { Tribe.GOD, Tribe.DEMON, Tribe.DRAGON };

        public static string GetName(DeckMaster deckMaster)
        {
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION: return "神編組";
                case DeckMaster.CONTROL: return "魔編組";
                case DeckMaster.BEATDOWN: return "龍編組";
                case DeckMaster.DECK: return "混合編組";
            }
            return "無指定";
        }

        public static string GetDescription(DeckMaster deckMaster)
        {
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION: return "神編組為包含10名以上神屬性角色的編組。";
                case DeckMaster.CONTROL: return "魔編組為包含10名以上魔屬性角色的編組。";
                case DeckMaster.BEATDOWN: return "龍編組為包含10名以上龍屬性角色的編組。";
                case DeckMaster.DECK: return "混合編組為神・魔・龍屬性各包含4名以上的編組。";
            }
            return string.Empty;
        }

        /// <summary>
        /// The tribe a single-tribe deck master asks for, UNKNOWN for the others.
        /// </summary>
        public static Tribe GetTribe(DeckMaster deckMaster)
        {
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION: return Tribe.GOD;
                case DeckMaster.CONTROL: return Tribe.DEMON;
                case DeckMaster.BEATDOWN: return Tribe.DRAGON;
            }
            return Tribe.UNKNOWN;
        }

        /// <summary>
        /// The deck master the deck's cards make: a tribe deck when 10 or more cards share the
        /// tribe, a mixed deck when each tribe has 4 or more, otherwise UNKNOWN.
        /// </summary>
        public static DeckMaster GetDeckMaster(IEnumerable deck)
        {
            var counts = CountTribes(deck, null, null);
            foreach (var deckMaster in new[] { DeckMaster.COMBINATION, DeckMaster.CONTROL, DeckMaster.BEATDOWN })
            {
                if (counts[GetTribe(deckMaster)] >= TRIBE_DECK_MIN_COUNT)
                {
                    return deckMaster;
                }
            }
            foreach (var tribe in MIXED_TRIBES)
            {
                if (counts[tribe] < MIXED_DECK_MIN_COUNT)
                {
                    return DeckMaster.UNKNOWN;
                }
            }
            return DeckMaster.DECK;
        }

        /// <summary>
        /// Which tribes the cards lack for the deck master; empty when it can be chosen.
        /// </summary>
        public static List<DeckMasterDisableReason> GetDeckMasterDisableReasons(DeckMaster deckMaster, List<ImmutableCardModel> cardList)
        {
            var reasons = new List<DeckMasterDisableReason>();
            var counts = CountTribes(cardList, null, null);
            if (deckMaster == DeckMaster.DECK)
            {
                foreach (var tribe in MIXED_TRIBES)
                {
                    if (counts[tribe] < MIXED_DECK_MIN_COUNT)
                    {
                        reasons.Add(ToShortReason(tribe));
                    }
                }
            }
            else
            {
                var tribe = GetTribe(deckMaster);
                if (tribe != Tribe.UNKNOWN && counts[tribe] < TRIBE_DECK_MIN_COUNT)
                {
                    reasons.Add(ToShortReason(tribe));
                }
            }
            return reasons;
        }

        /// <summary>
        /// Whether the deck, with beforeCard replaced by afterCard (either may be null), can still
        /// become the deck master once its empty slots are filled.
        /// </summary>
        public static bool ValidateTribe(DeckMaster deckMaster, IEnumerable deck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            if (deckMaster == DeckMaster.UNKNOWN)
            {
                return true;
            }
            int filled;
            var counts = CountTribes(deck, beforeCard, afterCard, out filled);
            int empty = CommonDefinition.DECK_CAPACITY - filled;
            if (deckMaster == DeckMaster.DECK)
            {
                int lacking = 0;
                foreach (var tribe in MIXED_TRIBES)
                {
                    lacking += System.Math.Max(0, MIXED_DECK_MIN_COUNT - counts[tribe]);
                }
                return lacking <= empty;
            }
            return counts[GetTribe(deckMaster)] + empty >= TRIBE_DECK_MIN_COUNT;
        }

        private static DeckMasterDisableReason ToShortReason(Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.GOD: return DeckMasterDisableReason.SHORT_GOD;
                case Tribe.DEMON: return DeckMasterDisableReason.SHORT_DEMON;
                case Tribe.DRAGON: return DeckMasterDisableReason.SHORT_DRAGON;
            }
            return DeckMasterDisableReason.UNKNOWN;
        }

        private static Dictionary<Tribe, int> CountTribes(IEnumerable cards, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            int filled;
            return CountTribes(cards, beforeCard, afterCard, out filled);
        }

        private static Dictionary<Tribe, int> CountTribes(IEnumerable cards, ImmutableCardModel beforeCard, ImmutableCardModel afterCard, out int filled)
        {
            var counts = new Dictionary<Tribe, int>();
            foreach (Tribe tribe in System.Enum.GetValues(typeof(Tribe)))
            {
                counts[tribe] = 0;
            }
            filled = 0;
            bool replaced = false;
            if (cards != null)
            {
                foreach (var item in cards)
                {
                    var card = item as ImmutableCardModel;
                    if (card == null)
                    {
                        continue;
                    }
                    if (!replaced && beforeCard != null && card.UqId == beforeCard.UqId)
                    {
                        replaced = true;
                        continue;
                    }
                    counts[card.Tribe]++;
                    filled++;
                }
            }
            if (afterCard != null)
            {
                counts[afterCard.Tribe]++;
                filled++;
            }
            return counts;
        }
    }
}
