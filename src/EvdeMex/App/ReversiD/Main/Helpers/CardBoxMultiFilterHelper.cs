/*
 * Filters lists of ImmutableCardModel by evolution state, tribe, rarity, card type, reinforce
 * type, shared skills and membership in decks. Each filter keeps the input order. The result of
 * one call can be passed into the next, so several criteria can be applied together. Most filters
 * treat an empty criteria list as no filter and return the input list object itself rather than a
 * copy. The rarity, skill and fairy filters have no such shortcut and always build a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class CardBoxMultiFilterHelper
    {
        /// <summary>
        /// 進化体状態でフィルター
        /// </summary>
        /// <param name="cards">カード一覧</param>
        /// <param name="targetList">進化体状態一覧</param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByEvolutionType(List<ImmutableCardModel> cards,
            List<EvolutionType> targetList)
        {
            // With no evolution types, the same list instance is returned, so changing the result
            // also changes the input.
            if (targetList.Count == 0) return cards;

            // A card is kept if it has an evolution card of any listed type at
            // APIClock.Instance.Now, so the same call can give different results at different
            // times.
            return cards.FindAll(card => { return targetList.Any(type => card.ExistEvolutionCardByType(APIClock.Instance.Now, type)); });
        }


        /// <summary>
        /// 部族でフィルター
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="tribeList"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByTribe(List<ImmutableCardModel> cards, List<Tribe> tribeList)
        {
            if (tribeList.Count == 0) return cards;

            // A card is kept if its tribe is any one of the listed tribes.
            return cards.FindAll(card => { return tribeList.Contains(card.Tribe); });
        }

        /// <summary>
        /// レアリティでフィルター
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterRarity(List<ImmutableCardModel> cards, RarityType rarityType)
        {
            // Only an exact rarity match is kept; an empty input gives a new empty list.
            return cards.FindAll(card => card.RarityType == rarityType);
        }

        /// <summary>
        /// 同じスキルをもっているものをフィルター
        /// </summary>
        /// <param name="targetCard"></param>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterSameSkill(ImmutableCardModel targetCard,
            List<ImmutableCardModel> cards)
        {
            // PowerUpValidator.IsNotNullAndSameSkill decides each match. The target card itself is
            // not excluded if it is in cards.
            return cards.Where(card => PowerUpValidator.IsNotNullAndSameSkill(targetCard.Skill_Primary, card.Skill_Primary)).ToList();
        }

        /// <summary>
        /// 同じコンボスキルをもっているかをフィルター
        /// </summary>
        /// <param name="targetCard"></param>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterSameComboSkill(ImmutableCardModel targetCard,
            List<ImmutableCardModel> cards)
        {
            // This works the same way as FilterSameSkill, but compares Skill_Secondary.
            return cards.Where(card => PowerUpValidator.IsNotNullAndSameSkill(targetCard.Skill_Secondary, card.Skill_Secondary)).ToList();
        }

        public static List<ImmutableCardModel> FilterSameFairy(ImmutableCardModel targetCard,
             List<ImmutableCardModel> cards)
        {
            // A card is kept if either the skill fairy check or the combo skill fairy check passes
            // against the target.
            return cards.Where(card =>
            PowerUpValidator.ValidateSkillFairy(targetCard, card) ||
            PowerUpValidator.ValidateComboSkillFairy(targetCard, card)).ToList();
        }


        /// <summary>
        /// カードタイプでフィルター
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="cardTypeList"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByCardType(List<ImmutableCardModel> cards, List<int> cardTypeList)
        {
            if (cardTypeList.Count == 0) return cards;

            // A card is kept if its int CardType is any of the listed values.
            return cards.FindAll(card => { return cardTypeList.Contains(card.CardType); });
        }

        /// <summary>
        /// リインフォースを除く
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByExcludeReinforce(List<ImmutableCardModel> cards)
        {
            if (cards.Count == 0) return cards;

            // The reinforce type is read from StaticData for each card; a non-empty input always
            // gives a new list, even when nothing is removed.
            return cards.FindAll(card => { return card.CardType != StaticData.Instance.ReinforceCardType; });
        }

        /// <summary>
        /// カードタイプでフィルター
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByReinforce(List<ImmutableCardModel> cards)
        {
            if (cards.Count == 0) return cards;

            // This reuses FilterByCardType with a one-item list, so only cards of exactly the
            // reinforce type are kept.
            return FilterByCardType(cards, new List<int>() { StaticData.Instance.ReinforceCardType });
        }

        /// <summary>
        /// デッキのでフィルター、指定したデッキにはいっているカードのみを抽出
        /// </summary>
        /// <param name="allCards"></param>
        /// <param name="targetDeckList"></param>
        /// <returns></returns>
        public static List<ImmutableCardModel> FilterByDeck(List<ImmutableCardModel> allCards,
            List<ICardDeck> targetDeckList)
        {
            // With no decks, every card passes, and the same list instance is returned.
            if (targetDeckList.Count == 0) return allCards;

            var targetCards = new List<ImmutableCardModel>();
            // Builds one list of the distinct non-null cards found across every target deck.
            targetDeckList.ForEach(deck =>
            {
                foreach (var card in deck)
                {
                    // カード一覧の方に、カードがないこともあるので、null判定する
                    if (card != null && !targetCards.Contains(card))
                    {
                        targetCards.Add(card);
                    }
                }
            });
            // For example, decks [A, B] and [B, null] give targets {A, B}, so allCards [A, C, B]
            // becomes [A, B] in allCards order.
            return allCards.FindAll(card => { return targetCards.Contains(card); });
        }
    }
}
