/*
 * Evolution check model whose cards are created as MutableEvolutionCardModel, so their need items
 * can be updated in place. Counts change when an evolution item's count changes, when a material
 * card is added and when a card is sold. Each update walks every need item of every evolution
 * card. A card or item that is material for several evolutions is therefore updated once per need
 * item.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスは進化情報のモデルです
    /// </summary>
    public class MutableEvolutionCheckModel : ImmutableEvolutionCheckModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">JSONノード</param>
        public MutableEvolutionCheckModel(SimpleJSON.JSONNode node)
            : base(node)
        {
        }

        /// <summary>
        /// 必要素材となる進化アイテムの所有数を変更します
        /// </summary>
        /// <param name="evoItemId">必要素材となっている進化アイテムのID</param>
        /// <param name="newCount">新しい所有数</param>
        public void ChangeEvoItemCount(string evoItemId, int newCount)
        {
            // All evolution cards are scanned, so every need item using this item id gets the same
            // new count.
            foreach (ImmutableEvolutionCardModel card in EvolutionCards)
            {
                foreach (ImmutableEvolutionNeedItemModel needItem in card.NeedItems)
                {
                    // Matching is by evolution item id. Need items without an evolution item are
                    // skipped. The cast relies on the factory overrides having created mutable
                    // items.
                    if (needItem.EvoItem != null && needItem.EvoItem.Id == evoItemId)
                    {
                        // すでに同じケースチェックを行っているのでnullチェックはスキップ
                        (needItem as MutableEvolutionNeedItemModel).ChangeCount(newCount);
                    }
                }
            }
        }

        /// <summary>
        /// 必要素材となるカードが増えた時の所有数情報を更新します
        /// </summary>
        /// <param name="newCard">カード新規追加情報</param>
        public void UpdateNewCard(ImmutableCardModel newCard)
        {
            foreach (ImmutableEvolutionCardModel card in EvolutionCards)
            {
                foreach (ImmutableEvolutionNeedItemModel needItem in card.NeedItems)
                {
                    // Only card-type need items are affected; item-type ones are skipped.
                    if (needItem.Card == null)
                    {
                        continue;
                    }
                    MutableEvolutionNeedItemModel mutableNeedItem = needItem as MutableEvolutionNeedItemModel;
                    // The count rises only when this need item accepts the new card as material.
                    if (mutableNeedItem.ValidateMaterialCard(newCard))
                    {
                        // Adds one per matching need item; for example, Count 2 becomes 3.
                        mutableNeedItem.ChangeCount(needItem.Count + 1);
                    }
                }
            }
        }

        /// <summary>
        /// 必要素材となるカードが削除された時の所有数情報を更新します
        /// </summary>
        /// <param name="saledCard">削除されるカード</param>
        public void RemoveSaledCard(ImmutableCardModel saledCard)
        {
            foreach (ImmutableEvolutionCardModel card in EvolutionCards)
            {
                foreach (ImmutableEvolutionNeedItemModel needItem in card.NeedItems)
                {
                    if (needItem.Card == null)
                    {
                        continue;
                    }

                    MutableEvolutionNeedItemModel mutableNeedItem = needItem as MutableEvolutionNeedItemModel;
                    // The count drops by one only when the sold card qualifies as material for
                    // this need item.
                    if (mutableNeedItem.ValidateMaterialCard(saledCard))
                    {
                        mutableNeedItem.ChangeCount(needItem.Count - 1);
                    }
                    // Runs whether or not the card qualified, so a sold card never stays selected
                    // on any card-type need item.
                    mutableNeedItem.RemoveSelectedCard(saledCard.UqId);
                }
            }
        }

        /// <summary>
        /// 進化カードリストから変更可能な進化カード情報を要素番号指定取得します
        /// </summary>
        /// <param name="index">要素番号</param>
        /// <returns>変更可能な進化カード情報</returns>
        public MutableEvolutionCardModel GetEvolutionCardAt(int index)
        {
            // The as cast yields null rather than throwing when an element is not the mutable
            // type.
            return EvolutionCards[index] as MutableEvolutionCardModel;
        }

        /// <summary>
        /// 進化カード情報のノード情報から変換可能な情報を作成
        /// </summary>
        /// <param name="node">進化カード情報のノード情報</param>
        /// <returns>変更可能な進化カード情報群</returns>
        protected override ImmutableEvolutionCardModel CreateEvolutionCard(SimpleJSON.JSONNode node)
        {
            // Every evolution card is created mutable, which is what makes the casts to mutable
            // types in this class succeed.
            return new MutableEvolutionCardModel(node);
        }
    }
}
