using System.Collections.Generic;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの状態 - 通常(絞り込みなし)
    /// </summary>
    public class CardBoxNormalState : CardBoxState
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardBoxNormalState()
            : base()
        {
        }

        /// <summary>
        /// 表示対象カードリストを返します
        /// </summary>
        /// <param name="cards">全カード</param>
        /// <returns>表示対象カード</returns>
        protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards)
        {
            // ブレスリンフォース以外のみを返す
            return CardBoxMultiFilterHelper.FilterByExcludeReinforce(cards);
        }
    }
}
