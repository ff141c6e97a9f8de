/*
 * Keeps a card box view's state: its sort info, checked filter indices and scroll position. Filter
 * and Sort take the card list the caller passes in.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardBoxState
    {
        ICardSortInfo CardSortInfo { get; set; }
        List<List<int>> CheckedFilterIndexList { get; }
        List<ImmutableCardModel> Filter(CardSort cardSort, CardFilterInfoList filterInfo, List<ImmutableCardModel> allCardlist);
        float ScrollY { get; set; }
        List<ImmutableCardModel> Sort(CardSort cardSort, List<ImmutableCardModel> targetCardList);
        void SetCheckedFilterList(List<List<int>> list);
    }
}
