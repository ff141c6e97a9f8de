/*
 * Evolution need item whose owned count and selected material cards can change. ChangeCount keeps
 * the held evolution item's count equal to this one. Adding a selection rejects cards that fail
 * ValidateMaterialCard and cards already present, and removal matches by UqId.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスは進化素材設備に関しての情報
    /// </summary>
    public class MutableEvolutionNeedItemModel : ImmutableEvolutionNeedItemModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MutableEvolutionNeedItemModel(SimpleJSON.JSONNode node)
            : base(node)
        {
        }

        /// <summary>
        /// 所有数変更
        /// </summary>
        /// <param name="newCount">所有数</param>
        public void ChangeCount(int newCount)
        {
            // Also sets the held evolution item's count, when one is present, so both report the
            // same value.
            Count = newCount;
            if (mEvoItem != null)
            {
                // 転送用情報も
                mEvoItem.Count = Count;
            }
        }

        /// <summary>
        /// 選択状態カード情報追加
        /// 素材となれるカードでない場合は追加しない
        /// </summary>
        /// <param name="materialCard">選択状態カード情報</param>
        public void AddSelectedCard(ImmutableCardModel materialCard)
        {
            // Cards that cannot be material are ignored without an error.
            if (!ValidateMaterialCard(materialCard))
            {
                return;
            }

            // The Contains check keeps a card from being added twice, by the list's equality for
            // ImmutableCardModel. Removal, by contrast, matches on UqId.
            if (!SelectedCards.Contains(materialCard))
            {
                SelectedCards.Add(materialCard);
            }
        }

        /// <summary>
        /// 選択状態カード情報削除
        /// </summary>
        /// <param name="uqId">選択状態カードUQ_ID</param>
        public void RemoveSelectedCard(string uqId)
        {
            // A null UqId removes nothing.
            if (uqId == null)
            {
                return;
            }
            // Removes every selected entry whose UqId matches, not just the first.
            SelectedCards.RemoveAll((ImmutableCardModel card) => {
                return card.UqId == uqId;
            });
        }

        /// <summary>
        /// 選択状態カード情報全削除
        /// </summary>
        public void RemoveAllSelectedCards()
        {
            // Clears the selection only; Count is left unchanged.
            SelectedCards.Clear();
        }
    }
}
