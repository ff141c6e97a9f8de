using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// Fills the rest of a deck from the card box within the assist's cost, aiming at the most HP
    /// plus ATK (skills are not weighed), as the auto-deck confirm text says. The deck master's
    /// tribe rule (TribeCounter.IsDeckMasterEnough) and each card's same-card limit are kept.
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
            return (float)GetStrength(card) / System.Math.Max(1, card.Cost);
        }

        /// <summary>
        /// Chooses the cards to add to the deck. On failure errorCode names why: too few cards,
        /// too few of the deck master's tribes, or not enough cost left.
        /// </summary>
        public static AutoDeckHelperInfo Rest(IDeckAssist deckAssist, ICardDeck deck, ICardBox cardBox)
        {
            var inDeck = new List<ImmutableCardModel>();
            foreach (ImmutableCardModel card in deck)
            {
                if (card != null) inDeck.Add(card);
            }
            var result = new List<ImmutableCardModel>();
            int slots = CardDeckModel.CAPACITY - inDeck.Count;
            if (slots <= 0)
            {
                return new AutoDeckHelperInfo(true, AlertDefinition.Message.AUTO_DECK_CONFIRM, result);
            }
            int costLeft = deckAssist.AssistCost - deck.GetCostTotal();
            var deckMaster = deckAssist.AssistDecKMaster;

            // Cards that could join the deck as it stands.
            var candidates = new List<ImmutableCardModel>();
            foreach (ImmutableCardModel card in cardBox)
            {
                if (card == null || inDeck.Any(c => c.UqId == card.UqId)) continue;
                if (deck.SelectableCard(null, card) != CardDisableReason.OK) continue;
                candidates.Add(card);
            }
            if (candidates.Count < slots)
            {
                return Failure(inDeck.Count > 0
                    ? AlertDefinition.Message.AUTO_DECK_FAILURE_FOR_ALREADY_SELETED
                    : AlertDefinition.Message.AUTO_DECK_FAILURE_HAVE_CARDS);
            }
            if (!new TribeCounter(inDeck, candidates).IsDeckMasterEnough(deckMaster))
            {
                return Failure(TribeShortMessage(deckMaster));
            }

            // Tribes the deck master still needs, and how many of each.
            var need = new Dictionary<Tribe, int>();
            var counter = new TribeCounter(inDeck);
            foreach (var tribe in new[] { Tribe.GOD, Tribe.DEMON, Tribe.DRAGON })
            {
                int min = 0;
                if (deckMaster == DeckMaster.DECK) min = 4;
                else if (DeckMasterHelper.GetTribe(deckMaster) == tribe) min = 10;
                need[tribe] = System.Math.Max(0, min - counter.countTribe[tribe]);
            }

            // Best value first; the needed tribes are taken before the others.
            candidates.Sort(new StePerCostDownComparer());
            var ordered = candidates.Where(c => need.ContainsKey(c.Tribe) && need[c.Tribe] > 0).ToList();
            ordered.AddRange(candidates.Where(c => !ordered.Contains(c)));

            int needTotal = need.Values.Sum();
            foreach (var card in ordered)
            {
                if (result.Count == slots) break;
                bool needed = need.ContainsKey(card.Tribe) && need[card.Tribe] > 0;
                // Leave room for the tribes still needed.
                if (!needed && slots - result.Count <= needTotal) continue;
                if (!FitsSameCardLimit(card, inDeck, result)) continue;
                // Keep enough cost for the cheapest cards that must still follow.
                int rest = slots - result.Count - 1;
                int restCost = CheapestCost(candidates, result, card, rest);
                if (card.Cost + restCost > costLeft) continue;
                result.Add(card);
                costLeft -= card.Cost;
                if (needed)
                {
                    need[card.Tribe]--;
                    needTotal--;
                }
            }
            if (result.Count < slots)
            {
                return Failure(AlertDefinition.Message.AUTO_DECK_FAILURE_COST_OVER);
            }

            // Swap a chosen card for a stronger one left out while the cost and rules allow it.
            var strongest = candidates.OrderByDescending(GetStrength).ToList();
            for (int i = 0; i < result.Count; i++)
            {
                var current = result[i];
                foreach (var other in strongest)
                {
                    if (GetStrength(other) <= GetStrength(current)) break;
                    if (result.Contains(other)) continue;
                    if (other.Cost - current.Cost > costLeft) continue;
                    if (!KeepsTribeRule(deckMaster, inDeck, result, current, other)) continue;
                    var without = result.Where(c => c != current).ToList();
                    if (!FitsSameCardLimit(other, inDeck, without)) continue;
                    costLeft -= other.Cost - current.Cost;
                    result[i] = other;
                    current = other;
                }
            }
            return new AutoDeckHelperInfo(true, AlertDefinition.Message.AUTO_DECK_CONFIRM, result);
        }

        private static AutoDeckHelperInfo Failure(AlertDefinition.Message message)
        {
            return new AutoDeckHelperInfo(false, message, new List<ImmutableCardModel>());
        }

        private static AlertDefinition.Message TribeShortMessage(DeckMaster deckMaster)
        {
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION: return AlertDefinition.Message.AUTO_DECK_FAILURE_GOD_NOT_ENOUGH;
                case DeckMaster.CONTROL: return AlertDefinition.Message.AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH;
                case DeckMaster.BEATDOWN: return AlertDefinition.Message.AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH;
            }
            return AlertDefinition.Message.AUTO_DECK_FAILURE_DECK_NOT_ENOUGH;
        }

        private static bool FitsSameCardLimit(ImmutableCardModel card, List<ImmutableCardModel> inDeck, List<ImmutableCardModel> chosen)
        {
            int same = inDeck.Count(c => c.RootCardId == card.RootCardId) + chosen.Count(c => c.RootCardId == card.RootCardId);
            return same < card.DeckLimitCount;
        }

        private static int CheapestCost(List<ImmutableCardModel> candidates, List<ImmutableCardModel> chosen, ImmutableCardModel next, int count)
        {
            if (count <= 0) return 0;
            return candidates.Where(c => c != next && !chosen.Contains(c)).Select(c => c.Cost).OrderBy(c => c).Take(count).Sum();
        }

        private static bool KeepsTribeRule(DeckMaster deckMaster, List<ImmutableCardModel> inDeck, List<ImmutableCardModel> chosen, ImmutableCardModel removed, ImmutableCardModel added)
        {
            if (deckMaster == DeckMaster.UNKNOWN || removed.Tribe == added.Tribe) return true;
            var after = chosen.Where(c => c != removed).ToList();
            after.Add(added);
            return new TribeCounter(inDeck, after).IsDeckMasterEnough(deckMaster);
        }
    }
}
