/*
 * A filter set for card lists that also sorts the filtered result.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoList : FilterInfoList<ImmutableCardModel>
    {
        public CardFilterInfoList() : base() {}

        /// <summary>
        /// This hides the base Filter with a version that applies every filter and then sorts,
        /// using GETTIME by default.
        /// </summary>
        public new List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards, CardSort cardSort = CardSort.GETTIME)
        {
            var filteredRes = base.Filter(allCards);
            return CardSortHelper.Sort(filteredRes.ToList(), cardSort);
        }

        public List<IShopItemCard> Filter(List<IShopItemCard> allRecerseCoinCardList, CardSort cardSort = CardSort.GETTIME)
        {
            // Shop items are reduced to their cards for filtering and then mapped back. Each
            // surviving card maps to the first item whose Card equals it, so if two items share
            // one card, both results refer to that first item.
            var cardList = allRecerseCoinCardList.Select(item => item.Card).ToList();
            var filteredCardList = base.Filter(cardList);
            var filteredRes = filteredCardList.Select(card => allRecerseCoinCardList.Find(item => item.Card == card)).ToList();
            return CardSortHelper.SortReverseCoinCardList(filteredRes, cardSort);
        }
    }
}
