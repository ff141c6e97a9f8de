/*
 * Chooses cards from the card box to fill a deck's empty slots within the assist's cost budget and
 * deck-master tribe rule. Rest gathers the deck's cards and the box cards the deck accepts into
 * UsableCardData, and fails early on cases that cannot fit. It then fills the slots through Take
 * in passes: the tribe quotas first, then any card by strength per cost, then the cheapest cards.
 * After that it keeps trading the two weakest chosen cards for a stronger pair of left-out cards
 * (PairData, ordered by the pair comparers), as long as cost, same-card limits and TribeCounter's
 * tribe rule still hold.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    using ReversiD.Alerts;
    using ReversiD.Models;
    using ReversiD.Utils;

    /// <summary>
    /// Used for selecting best deck composition based on current allowed cards, such as cost, tribe.
    /// </summary>
    public class UsableCardData
    {
        public int    godCount;
        public int    evilCount;
        public int    dragonCount;
        public int    maxCost;
        /// <summary>
        /// Starts high so the first usable card's cost replaces it; with no usable cards Rest fails
        /// on the card count before this value is read.
        /// </summary>
        public int    minCost = 1000;
        /// <summary>
        /// Box cards that deck.SelectableCard accepts; Rest re-sorts this list before each Take
        /// pass, so its order is that pass's priority.
        /// </summary>
        public List<ImmutableCardModel> usableCard;
    }

    /// <summary>
    /// Result of Rest: on success deck holds only the cards to add (empty when the deck is already
    /// full) and errorCode is AUTO_DECK_CONFIRM; on failure deck is an empty list.
    /// </summary>
    public class AutoDeckHelperInfo
    {
        public bool isSuccess;
        public AlertDefinition.Message errorCode;
        public List<ImmutableCardModel> deck;

        public AutoDeckHelperInfo(bool isSuccess,AlertDefinition.Message errorCode, List<ImmutableCardModel> deck)
        {
            this.isSuccess = isSuccess;
            this.errorCode = errorCode;
            this.deck = deck;
        }
    }

    /// <summary>
    /// Count Tribe usage
    /// </summary>
    public class TribeCounter
    {
        public Dictionary<Tribe, int> countTribe;
        public Dictionary<RarityType, int> countRarity;
        public Tribe                  theMost = Tribe.GOD;
        public Tribe                  theLeast = Tribe.GOD;

        /// <summary>
        /// list1 is required and list2 is appended when given, so Rest can count deck cards
        /// together with a candidate set in one counter.
        /// </summary>
        public TribeCounter(List<ImmutableCardModel> list1, List<ImmutableCardModel> list2 = null)
        {
            List<ImmutableCardModel> tempCardList = new List<ImmutableCardModel>();
            tempCardList.AddRange(list1);
            if (list2 != null)
                tempCardList.AddRange(list2);

            // Only the three tribes and six rarities seeded here are counted; a card with any
            // other tribe or rarity is skipped by the if-chains below.
            countTribe = new Dictionary<Tribe, int>();
            countTribe.Add(Tribe.GOD, 0);
            countTribe.Add(Tribe.DEMON, 0);
            countTribe.Add(Tribe.DRAGON, 0);

            countRarity = new Dictionary<RarityType, int>();
            countRarity.Add(RarityType.C, 0);
            countRarity.Add(RarityType.B, 0);
            countRarity.Add(RarityType.A, 0);
            countRarity.Add(RarityType.A_plus, 0);
            countRarity.Add(RarityType.S, 0);
            countRarity.Add(RarityType.S_plus, 0);

            for (int i = 0; i < tempCardList.Count; i++)
            {
                if (tempCardList[i].Tribe == Tribe.GOD)
                    countTribe[Tribe.GOD]++;
                else if (tempCardList[i].Tribe == Tribe.DEMON)
                    countTribe[Tribe.DEMON]++;
                else if (tempCardList[i].Tribe == Tribe.DRAGON)
                    countTribe[Tribe.DRAGON]++;

                if (tempCardList[i].RarityType == RarityType.C)
                    countRarity[RarityType.C]++;
                else if (tempCardList[i].RarityType == RarityType.B)
                    countRarity[RarityType.B]++;
                else if (tempCardList[i].RarityType == RarityType.A)
                    countRarity[RarityType.A]++;
                else if (tempCardList[i].RarityType == RarityType.A_plus)
                    countRarity[RarityType.A_plus]++;
                else if (tempCardList[i].RarityType == RarityType.S)
                    countRarity[RarityType.S]++;
                else if (tempCardList[i].RarityType == RarityType.S_plus)
                    countRarity[RarityType.S_plus]++;
            }

            // Sorting the three tribe counts ascending puts the least used tribe first and the
            // most used last; tied counts have no order under this comparison, so which tied tribe
            // lands at either end is left to List.Sort.
            var arr = new List<Tdata>() { new Tdata(Tribe.GOD, countTribe[Tribe.GOD]), new Tdata(Tribe.DEMON, countTribe[Tribe.DEMON]), new Tdata(Tribe.DRAGON, countTribe[Tribe.DRAGON]) };
            arr.Sort((Tdata a, Tdata b) => a.cnt - b.cnt);
            theLeast = arr[0].t;
            theMost  = arr[arr.Count - 1].t;
        }

        /// <summary>
        /// Is possible Create by DeckMaster.
        /// </summary>
        public bool IsDeckMasterEnough(DeckMaster targetDeckMaster)
        {
            // COMBINATION, CONTROL and BEATDOWN each need at least ten cards of GOD, DEMON or
            // DRAGON respectively, DECK needs four of every tribe, UNKNOWN always passes, and any
            // other deck master gets false.
            if(targetDeckMaster == DeckMaster.COMBINATION)
            {
                if (countTribe[Tribe.GOD] >= 10)
                    return true;
            }
            else if (targetDeckMaster == DeckMaster.CONTROL)
            {
                if (countTribe[Tribe.DEMON] >= 10)
                    return true;
            }
            else if (targetDeckMaster == DeckMaster.BEATDOWN)
            {
                if (countTribe[Tribe.DRAGON] >= 10)
                    return true;
            }
            else if (targetDeckMaster == DeckMaster.DECK)
            {
                if (countTribe[Tribe.DRAGON] >= 4 &&
                    countTribe[Tribe.GOD] >= 4 &&
                    countTribe[Tribe.DEMON] >= 4)
                    return true;
            }
            //初期値の場合
            else if (targetDeckMaster == DeckMaster.UNKNOWN)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs a tribe with its count only for the ascending sort in the constructor.
        /// </summary>
        private class Tdata
        {
            public Tribe t;
            public int cnt;
            public Tdata(Tribe t,int cnt)
            {
                this.t = t;
                this.cnt = cnt;
            }
        }
    }

    /// <summary>
    /// Two candidate cards handled as one unit in Rest's swap phase, with their summed cost and how
    /// many of the two (0, 1 or 2) belong to each tribe.
    /// </summary>
    public class PairData
    {
        public int                    totalCost;
        public Dictionary<Tribe, int> count;
        public ImmutableCardModel     card1;
        public ImmutableCardModel     card2;
        public PairData(ImmutableCardModel card1, ImmutableCardModel card2)
        {
            this.card1 = card1;
            this.card2 = card2;
            totalCost = this.card1.Cost + this.card2.Cost;

            count = new Dictionary<Tribe, int>();
            count.Add(Tribe.GOD, 0);
            count.Add(Tribe.DEMON, 0);
            count.Add(Tribe.DRAGON, 0);
            if (this.card1.Tribe == Tribe.GOD) { count[Tribe.GOD] += 1; }
            if (this.card2.Tribe == Tribe.GOD) { count[Tribe.GOD] += 1; }
            if (this.card1.Tribe == Tribe.DEMON) { count[Tribe.DEMON] += 1; }
            if (this.card2.Tribe == Tribe.DEMON) { count[Tribe.DEMON] += 1; }
            if (this.card1.Tribe == Tribe.DRAGON) { count[Tribe.DRAGON] += 1; }
            if (this.card2.Tribe == Tribe.DRAGON) { count[Tribe.DRAGON] += 1; }
        }
    }

    /// <summary>
    /// For Sorting by Cost(ImmutableCardModel data)
    /// </summary>
    public class CostComparer : IComparer<ImmutableCardModel>
    {
        public CostComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            // Cheapest first; among equal costs the stronger card comes first, so Rest's last Take
            // pass picks the strongest of the cheapest cards.
            if (x.Cost < y.Cost)
                return -1;
            else if (x.Cost > y.Cost)
                return 1;
            else
            {
                var a = AutoDeckHelper.GetStrength(x);
                var b = AutoDeckHelper.GetStrength(y);
                if (a < b)
                    return 1;
                else if (a > b)
                    return -1;
                else
                    return 0;
            }
        }
    }
    /// <summary>
    /// For Sorting by Strength per Cost(ImmutableCardModel data)
    /// </summary>
    public class StePerCostDownComparer : IComparer<ImmutableCardModel>
    {
        public StePerCostDownComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            // Higher strength per cost sorts first; Rest uses this order for its tribe-quota
            // passes and its first open pass.
            var a = AutoDeckHelper.GetStrengthPerCost(x);
            var b = AutoDeckHelper.GetStrengthPerCost(y);
            if (a < b)
                return 1;
            else if (a > b)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// For Sorting by Strength per Cost(ImmutableCardModel data)
    /// </summary>
    public class StePerCostUpComparer : IComparer<ImmutableCardModel>
    {
        public StePerCostUpComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            var a = AutoDeckHelper.GetStrengthPerCost(x);
            var b = AutoDeckHelper.GetStrengthPerCost(y);
            // Lower strength per cost sorts first; equal values compare as 0.
            if (a < b)
                return -1;
            else if (a > b)
                return 1;
            else
                return 0;
        }
    }

    /// <summary>
    /// For Sorting by Maximum Strength(ImmutableCardModel data)
    /// </summary>
    public class StrengthUpComparer : IComparer<ImmutableCardModel>
    {
        public StrengthUpComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            // Weakest first; Rest sorts its chosen cards this way so indices 0 and 1 are the pair
            // it tries to replace.
            var a = AutoDeckHelper.GetStrength(x);
            var b = AutoDeckHelper.GetStrength(y);
            if (a < b)
                return -1;
            else if (a > b)
                return 1;
            else
                return 0;
        }
    }
    /// <summary>
    /// For Sorting by Maximum Strength(ImmutableCardModel data)
    /// </summary>
    public class StrengthDownComparer : IComparer<ImmutableCardModel>
    {
        public StrengthDownComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            var a = AutoDeckHelper.GetStrength(x);
            var b = AutoDeckHelper.GetStrength(y);
            // Strongest first; equal strength compares as 0.
            if (a < b)
                return 1;
            else if (a > b)
                return -1;
            else
                return 0;
        }
    }
    public class CostDownComparer : IComparer<ImmutableCardModel>
    {
        public CostDownComparer()
        {
        }
        public int Compare(ImmutableCardModel x, ImmutableCardModel y)
        {
            // Higher cost sorts first; equal costs compare as 0.
            if (x.Cost < y.Cost)
                return 1;
            else if (x.Cost > y.Cost)
                return -1;
            else
                return 0;
        }
    }


    /// <summary>
    /// For Sorting by Maximum Strength(PairData data)
    /// </summary>
    public class PairStrengthComparer : IComparer<PairData>
    {
        bool isUp = true;
        public PairStrengthComparer(bool isUp)
        {
            this.isUp = isUp;
        }
        /// <summary>
        /// Compares the summed strength of both cards. Equal sums compare as 0; isUp true gives
        /// ascending order.
        /// </summary>
        public int Compare(PairData x, PairData y)
        {
            var a = AutoDeckHelper.GetStrength(x.card1) + AutoDeckHelper.GetStrength(x.card2);
            var b = AutoDeckHelper.GetStrength(y.card1) + AutoDeckHelper.GetStrength(y.card2);
            if (a == b)
                return 0;
            return (a - b > 0 ? 1 : -1) * (isUp ? 1 : -1);
        }
    }
    /// <summary>
    /// For Sorting by Tribe(PairData data)
    /// </summary>
    public class PairTribeCountComparer : IComparer<PairData>
    {
        private Tribe targetTribe;
        bool isUp = true;
        public PairTribeCountComparer(Tribe targetTribe, bool isUp)
        {
            this.targetTribe = targetTribe;
            this.isUp = isUp;
        }
        public int Compare(PairData x, PairData y)
        {
            // The difference is taken as y minus x, so with isUp true a pair holding more cards of
            // targetTribe sorts first: x with 2 and y with 0 gives -2, putting x before y.
            var a = y.count[targetTribe] - x.count[targetTribe];
            return a * (isUp ? 1 : -1);
        }
    }

    /// <summary>
    /// Fills the rest of a deck from the card box with the blocks above: the cards the deck can take
    /// (UsableCardData), the deck master's tribes first (TribeCounter), each card by its strength per
    /// cost within the assist's cost, then the two weakest chosen cards give way to the strongest pair
    /// left out that the cost allows (PairData), a tribe deck's pairs of its tribe first.
    /// </summary>
    public static class AutoDeckHelper
    {
        /// <summary>
        /// A card's strength: HP plus ATK.
        /// </summary>
        public static int GetStrength(ImmutableCardModel card)
        {
            return card.HP + card.ATK;
        }

        /// <summary>
        /// Strength per point of cost; a card of cost 0 counts as cost 1.
        /// </summary>
        public static float GetStrengthPerCost(ImmutableCardModel card)
        {
            // HP 3 and ATK 5 at cost 2 give 4.0; at cost 0 the Max keeps the divisor at 1 and
            // gives 8.0.
            return (float)GetStrength(card) / System.Math.Max(1, card.Cost);
        }

        /// <summary>
        /// Chooses the cards to add to the deck. On failure errorCode names why: too few cards,
        /// too few of the deck master's tribes, or not enough cost left.
        /// </summary>
        public static AutoDeckHelperInfo Rest(IDeckAssist deckAssist, ICardDeck deck, ICardBox cardBox)
        {
            // Empty deck slots come back as null and are dropped, so inDeck.Count is the number of
            // filled slots.
            var inDeck = new List<ImmutableCardModel>();
            foreach (ImmutableCardModel card in deck)
            {
                if (card != null) inDeck.Add(card);
            }
            var result = new List<ImmutableCardModel>();
            // Slots still empty; a full deck succeeds at once with nothing to add.
            int slots = CardDeckModel.CAPACITY - inDeck.Count;
            if (slots <= 0)
                return new AutoDeckHelperInfo(true, AlertDefinition.Message.AUTO_DECK_CONFIRM, result);

            var usable = new UsableCardData() { usableCard = new List<ImmutableCardModel>() };
            foreach (ImmutableCardModel card in cardBox)
            {
                // A card is usable only when the deck reports CardDisableReason.OK for it, and the
                // tribe counts and min/max cost come from usable cards alone.
                if (card == null || deck.SelectableCard(null, card) != CardDisableReason.OK) continue;
                usable.usableCard.Add(card);
                if (card.Tribe == Tribe.GOD) usable.godCount++;
                else if (card.Tribe == Tribe.DEMON) usable.evilCount++;
                else if (card.Tribe == Tribe.DRAGON) usable.dragonCount++;
                usable.maxCost = System.Math.Max(usable.maxCost, card.Cost);
                usable.minCost = System.Math.Min(usable.minCost, card.Cost);
            }
            var deckMaster = deckAssist.AssistDecKMaster;
            // Budget still open: the assist's cost cap minus what the deck's current cards already
            // cost.
            int costLeft = deckAssist.AssistCost - deck.GetCostTotal();
            // Fewer usable cards than slots fails first, with a message that depends on whether
            // the deck already holds cards.
            if (usable.usableCard.Count < slots)
                return Failure(inDeck.Count > 0 ? AlertDefinition.Message.AUTO_DECK_FAILURE_FOR_ALREADY_SELETED : AlertDefinition.Message.AUTO_DECK_FAILURE_HAVE_CARDS);
            // Tests the deck together with every usable card, so it only shows the tribe rule is
            // reachable from the box, not that the chosen cards will meet it.
            if (!new TribeCounter(inDeck, usable.usableCard).IsDeckMasterEnough(deckMaster))
                return Failure(TribeShortMessage(deckMaster));
            // Even the cheapest usable card in every slot must fit: 5 slots at minimum cost 3 need
            // 15, so 14 left fails.
            if (usable.minCost * slots > costLeft)
                return Failure(AlertDefinition.Message.AUTO_DECK_FAILURE_COST_OVER);

            // The tribes the deck master asks for (ten of its tribe, or four of each), then any card;
            // the best strength per cost first, the cheapest (and strongest of a cost) where that runs out of cost.
            var counter = new TribeCounter(inDeck);
            // Counts come from the deck alone, so each quota pass asks only for the shortfall: a
            // tribe needing 10 with 3 already in the deck takes up to 7 more, and a met quota
            // gives zero or less, which Take ignores.
            foreach (var tribe in new[] { Tribe.GOD, Tribe.DEMON, Tribe.DRAGON })
            {
                // Four of every tribe for DECK, ten for the tribe DeckMasterHelper.GetTribe gives
                // for the deck master, and zero for the others.
                int need = deckMaster == DeckMaster.DECK ? 4 : DeckMasterHelper.GetTribe(deckMaster) == tribe ? 10 : 0;
                usable.usableCard.Sort(new StePerCostDownComparer());
                costLeft = Take(usable, tribe, need - counter.countTribe[tribe], inDeck, result, slots, costLeft);
            }
            usable.usableCard.Sort(new StePerCostDownComparer());
            // Open passes with Tribe.UNKNOWN fill the remaining slots from any tribe: first by
            // strength per cost, then cheapest first for slots the first pass left open because of
            // the cost reserve.
            costLeft = Take(usable, Tribe.UNKNOWN, slots - result.Count, inDeck, result, slots, costLeft);
            usable.usableCard.Sort(new CostComparer());
            costLeft = Take(usable, Tribe.UNKNOWN, slots - result.Count, inDeck, result, slots, costLeft);
            // Any slot still empty after the three passes, or a negative budget, ends in the
            // cost-over failure.
            if (result.Count < slots || costLeft < 0)
                return Failure(AlertDefinition.Message.AUTO_DECK_FAILURE_COST_OVER);

            // The two weakest chosen cards make way for the strongest pair left out, while one is stronger.
            Tribe deckTribe = DeckMasterHelper.GetTribe(deckMaster);
            // Two chosen cards are needed to form the weak pair, so a single open slot skips
            // swapping; each swap strictly raises the chosen cards' summed strength, and the loop
            // stops after a pass with no swap.
            for (bool swapped = slots >= 2; swapped; )
            {
                swapped = false;
                // After sorting weakest first, result[0] and result[1] are the pair to replace,
                // and Skip(2) below keeps the rest.
                result.Sort(new StrengthUpComparer());
                var weak = new PairData(result[0], result[1]);
                // Rebuilt every pass, so cards swapped out earlier can come back inside a later
                // pair; every pair of left-out cards is formed, which grows with the square of
                // their number.
                var left = usable.usableCard.Where(c => !result.Contains(c)).ToList();
                var pairs = new List<PairData>();
                for (int i = 0; i < left.Count; i++)
                    for (int j = i + 1; j < left.Count; j++)
                        pairs.Add(new PairData(left[i], left[j]));
                // Strongest pair first when DeckMasterHelper.GetTribe gives UNKNOWN; otherwise
                // pairs with more cards of the deck master's tribe come first, then the stronger
                // of those.
                var ordered = deckTribe == Tribe.UNKNOWN ? pairs.OrderBy(p => p, new PairStrengthComparer(false))
                    : pairs.OrderBy(p => p, new PairTribeCountComparer(deckTribe, true)).ThenBy(p => p, new PairStrengthComparer(false));
                foreach (var pair in ordered)
                {
                    // A pair is taken only if it is strictly stronger, its extra cost fits the
                    // budget (a cheaper pair gives budget back), both cards fit their same-card
                    // limits and the new set still meets the tribe rule; the first pair passing
                    // every check is applied and a new pass starts.
                    if (GetStrength(pair.card1) + GetStrength(pair.card2) <= GetStrength(weak.card1) + GetStrength(weak.card2)) continue;
                    if (pair.totalCost - weak.totalCost > costLeft) continue;
                    var after = result.Skip(2).ToList();
                    if (!FitsSameCardLimit(pair.card1, inDeck, after)) continue;
                    // card1 joins before card2 is checked, so two copies of one card in the same
                    // pair count against the limit together.
                    after.Add(pair.card1);
                    if (!FitsSameCardLimit(pair.card2, inDeck, after)) continue;
                    after.Add(pair.card2);
                    if (!new TribeCounter(inDeck, after).IsDeckMasterEnough(deckMaster)) continue;
                    costLeft -= pair.totalCost - weak.totalCost;
                    result = after;
                    swapped = true;
                    break;
                }
            }
            return new AutoDeckHelperInfo(true, AlertDefinition.Message.AUTO_DECK_CONFIRM, result);
        }

        /// <summary>
        /// Adds up to count cards of the tribe (UNKNOWN: any) in the usable cards' order, each while the
        /// cheapest usable cost can still fill the slots after it; gives the cost left.
        /// </summary>
        private static int Take(UsableCardData usable, Tribe tribe, int count, List<ImmutableCardModel> inDeck, List<ImmutableCardModel> result, int slots, int costLeft)
        {
            // Walks the list in its current sort order and stops once count is used up or every
            // slot is filled, so a zero or negative count adds nothing.
            foreach (var card in usable.usableCard)
            {
                if (count <= 0 || result.Count == slots) break;
                // Skips cards of other tribes (unless tribe is UNKNOWN), cards already chosen and
                // cards at their same-card limit.
                if ((tribe != Tribe.UNKNOWN && card.Tribe != tribe) || result.Contains(card) || !FitsSameCardLimit(card, inDeck, result)) continue;
                // Reserves the cheapest usable cost for each slot still open after this one: with
                // 3 open slots, min cost 2 and 10 left, a cost-7 card needs 7 + 4 = 11 and is
                // skipped, while a cost-6 card needs 10 and is taken, leaving 4.
                if (card.Cost + usable.minCost * (slots - result.Count - 1) > costLeft) continue;
                result.Add(card);
                costLeft -= card.Cost;
                count--;
            }
            return costLeft;
        }

        private static AutoDeckHelperInfo Failure(AlertDefinition.Message message)
        {
            // Failures always carry an empty card list, never null.
            return new AutoDeckHelperInfo(false, message, new List<ImmutableCardModel>());
        }

        private static AlertDefinition.Message TribeShortMessage(DeckMaster deckMaster)
        {
            // Maps the deck master to the message for the tribe IsDeckMasterEnough checks for it;
            // DECK and any other value get the general message.
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION: return AlertDefinition.Message.AUTO_DECK_FAILURE_GOD_NOT_ENOUGH;
                case DeckMaster.CONTROL: return AlertDefinition.Message.AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH;
                case DeckMaster.BEATDOWN: return AlertDefinition.Message.AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH;
            }
            return AlertDefinition.Message.AUTO_DECK_FAILURE_DECK_NOT_ENOUGH;
        }

        /// <summary>Whether the deck with the chosen cards can take one more of that card (its same-card limit).</summary>
        private static bool FitsSameCardLimit(ImmutableCardModel card, List<ImmutableCardModel> inDeck, List<ImmutableCardModel> chosen)
        {
            // Copies are matched by RootCardId across the deck and the chosen cards; with a limit
            // of 2, one in the deck plus one chosen makes 2, which no longer fits.
            int same = inDeck.Count(c => c.RootCardId == card.RootCardId) + chosen.Count(c => c.RootCardId == card.RootCardId);
            return same < card.DeckLimitCount;
        }
    }
}
