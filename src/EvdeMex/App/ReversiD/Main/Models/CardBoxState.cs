/*
 * Holds one card box's view state and builds the list of cards it shows. That state is the
 * vertical scroll value, the sort info and the checked filter indices. Filter first narrows the
 * full card list through the virtual GetDisplayableCardList hook, which subclasses override to
 * choose which cards belong in the box. The result then goes to Sort when no filter info is given,
 * or to filterInfo.Filter otherwise. Sort writes the requested sort into CardSortInfo when one is
 * set, so whoever shares that object sees the new choice.
 */
using System.Collections.Generic;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックス状態
    /// </summary>
    public class CardBoxState : ICardBoxState
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardBoxState()
        {
            // float.MaxValue is the starting scroll value, and ResetScrollY restores the same
            // value, so the two must be changed together.
            ScrollY = float.MaxValue;
        }

        /// <summary>
        /// 縦スクロール値を取得、設定します
        /// </summary>
        public float ScrollY
        {
            get;
            set;
        }

        /// <summary>
        /// ソート情報を取得, 設定します
        /// </summary>
        public ICardSortInfo CardSortInfo
        {
            get;
            set;
        }

        /// <summary>
        /// カードのフィルター情報のリストを取得します
        /// </summary>
        public List<List<int>> CheckedFilterIndexList { get; private set; }

        /// <summary>
        /// 縦スクロール値をリセットします
        /// </summary>
        public void ResetScrollY()
        {
            ScrollY = float.MaxValue;
        }

        /// <summary>
        /// カードのフィルター情報のリストを設定する
        /// </summary>
        /// <param name="list"></param>
        public void SetCheckedFilterList(List<List<int>> list)
        {
            // Stores the caller's list reference as is, so later changes the caller makes to that
            // list show up here too.
            CheckedFilterIndexList = list;
        }

        /// <summary>
        /// カードリストをデフォルトでソートします
        /// </summary>
        /// <param name="newCardSort">ソート方法</param>
        /// <param name="targetCardList">対象リスト</param>
        /// <returns>ソート済みカードリスト</returns>
        public List<ImmutableCardModel> Sort(CardSort newCardSort, List<ImmutableCardModel> targetCardList)
        {
            // The sort actually used is read back from CardSortInfo after this write, and it falls
            // back to newCardSort only when there is no sort info object.
            if (CardSortInfo != null)
            {
                CardSortInfo.CardSort = newCardSort;
            }
            CardSort cardSort = CardSortInfo == null ? newCardSort : CardSortInfo.CardSort;

            return CardSortHelper.Sort(targetCardList, cardSort);
        }

        /// <summary>
        /// カードをソートと絞り込みを行います
        /// </summary>
        /// <param name="cardSort">ソート方法</param>
        /// <param name="filterInfo">絞り込み情報</param>
        /// <param name="allCardlist">対象カードリスト</param>
        /// <returns>絞り込まれたカードリスト</returns>
        public List<ImmutableCardModel> Filter(CardSort cardSort, CardFilterInfoList filterInfo, List<ImmutableCardModel> allCardlist)
        {
            // The subclass hook runs before any filtering or sorting, so filter info only ever
            // sees cards this state allows.
            List<ImmutableCardModel> displayableCardList = GetDisplayableCardList(allCardlist);

            // 絞り込み情報がnullだったらデフォルト表示
            if (filterInfo == null)
            {
                // With no filter info the call goes through Sort, which also updates CardSortInfo;
                // the filterInfo branch below leaves CardSortInfo untouched.
                return Sort(cardSort, displayableCardList);
            }

            return filterInfo.Filter(displayableCardList, cardSort);
        }

        /// <summary>
        /// 表示対象カードリストを返します
        /// </summary>
        /// <param name="cards">全カード</param>
        /// <returns>表示対象カード</returns>
        protected virtual List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards)
        {
            // The base state passes the same list instance through unchanged, with no copy.
            return cards;
        }
    }
}
