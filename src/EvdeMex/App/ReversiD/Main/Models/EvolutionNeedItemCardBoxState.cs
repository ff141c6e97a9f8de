/*
 * Card box state that lists the cards that can serve as evolution material for one need item of a
 * target card. It leaves out the target card itself, matched by UqId, and keeps only the cards the
 * need item's ValidateMaterialCard accepts. The base Filter then sorts or filters that list.
 */
using System.Collections.Generic;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの状態 - 進化時選択素材
    /// </summary>
    public class EvolutionNeedItemCardBoxState : CardBoxState
    {
        /// <summary>
        /// 進化時素材選択対象カード
        /// </summary>
        public ImmutableCardModel TargetCard { get; private set; }

        /// <summary>
        /// 進化時素材となるターゲットカード
        /// </summary>
        public ImmutableEvolutionNeedItemModel TargetNeedItem { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="targetCard">進化時素材選択対象カード</param>
        /// <param name="targetNeedItem">進化時素材となるターゲットカード</param>
        public EvolutionNeedItemCardBoxState(ImmutableCardModel targetCard, ImmutableEvolutionNeedItemModel targetNeedItem)
            : base()
        {
            // Both references are read on every GetDisplayableCardList call.
            TargetCard = targetCard;
            TargetNeedItem = targetNeedItem;
        }

        /// <summary>
        /// 表示対象カードリストを返します
        /// </summary>
        /// <param name="cards">全カード</param>
        /// <returns>表示対象カード</returns>
        protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards)
        {
            // Builds a new list and leaves the input list unmodified, keeping the input order.
            List<ImmutableCardModel> result = new List<ImmutableCardModel>();
            foreach (ImmutableCardModel card in cards)
            {
                // The card being evolved is never offered as its own material, even when it would
                // pass validation. The match is by UqId.
                if (card.UqId == TargetCard.UqId)
                {
                    continue;
                }
                // The need item decides whether a card qualifies.
                if (TargetNeedItem.ValidateMaterialCard(card))
                {
                    result.Add(card);
                }
            }
            return result;
        }
    }
}
