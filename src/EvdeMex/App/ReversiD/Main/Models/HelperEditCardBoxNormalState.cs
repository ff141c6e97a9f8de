/*
 * Card box state for helper editing that shows only non-reinforce cards of the helper's tribe.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの状態 - ヘルパー編集時(ブレスリンフォースではない)
    /// </summary>
    public class HelperEditCardBoxNormalState : CardBoxState
    {
        /// <summary>
        /// ヘルパーの部族
        /// </summary>
        /// <value></value>
        public Tribe CurrentTargetTribe { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="targetTribe">ヘルパーの部族</param>
        public HelperEditCardBoxNormalState(Tribe targetTribe) : base()
        {
            // The tribe is fixed for this state's lifetime and is applied on every list build.
            CurrentTargetTribe = targetTribe;
        }

        /// <summary>
        /// 表示対象カードリストを返します
        /// </summary>
        /// <param name="cards">全カード</param>
        /// <returns>表示対象カード</returns>
        protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards)
        {
            // Reinforce cards are excluded first, then FindAll keeps only cards of the target
            // tribe in a new list. The result is empty when no card matches.
            return CardBoxMultiFilterHelper.FilterByExcludeReinforce(cards).FindAll((ImmutableCardModel i) => i.Tribe == CurrentTargetTribe);
        }
    }
}
