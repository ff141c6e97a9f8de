/*
 * Card box state whose displayable list comes from a skill filter built around the target card,
 * with every option of that filter checked.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの状態 - フィルターをかけず、同じ名称のスキルのみ絞り込む
    /// </summary>
    public class SameSkillCardBoxState : CardBoxState
    {
        /// <summary>
        /// 除外対象のカード
        /// </summary>
        /// <value></value>
        public ImmutableCardModel TargetCard { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="targetCard">除外対象のカード</param>
        public SameSkillCardBoxState(ImmutableCardModel targetCard)
            : base()
        {
            // The card is read on every list build.
            TargetCard = targetCard;
        }

        /// <summary>
        /// 表示対象カードリストを返します
        /// </summary>
        /// <param name="cards">全カード</param>
        /// <returns>表示対象カード</returns>
        protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards)
        {
            // The filter is built anew on each call, so the result does not depend on the box's
            // saved CheckedFilterIndexList.
            CardFilterInfoSkill info = new CardFilterInfoSkill(null, TargetCard);
            // All options are checked before filtering, so the result turns only on the target
            // card.
            info.CheckAll();
            return info.Filter(cards);
        }
    }
}
