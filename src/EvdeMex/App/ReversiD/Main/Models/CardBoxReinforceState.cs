using System.Collections.Generic;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの状態 - ブレスリンフォース
    /// </summary>
    public class CardBoxReinforceState : CardBoxState
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardBoxReinforceState()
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
            // ブレスリンフォースのみを返す
            return CardBoxMultiFilterHelper.FilterByReinforce(cards);
        }
    }
}
