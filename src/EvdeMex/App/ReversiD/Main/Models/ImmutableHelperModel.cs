/*
 * Holds at most one helper card for each tribe, keyed by Tribe and read from the JSON keys god,
 * evil and dragon. Lookups go through the tribe indexer, and IsExist matches a card by UqId within
 * its own tribe's slot. The mutable subclass edits the same protected dictionary to assign, clear
 * or refresh helpers. A slot can be empty in two ways: the key is missing, or the key holds null.
 * Clearing a helper stores null and keeps the key.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class ImmutableHelperModel : AppModel, IHelper
    {
        /// <summary>
        /// Protected so MutableHelperModel can edit it in place; a null value marks an empty slot.
        /// </summary>
        protected Dictionary<Tribe, ImmutableCardModel> mHelperCards = new Dictionary<Tribe, ImmutableCardModel>();

        public ImmutableHelperModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 指定属性のヘルパー情報を取得する.
        /// </summary>
        private bool TryGetHelperCard(Tribe tribe, out ImmutableCardModel card)
        {
            return mHelperCards.TryGetValue(tribe, out card);
        }

        /// <summary>
        /// 指定属性のヘルパー情報を取得する.
        /// </summary>
        public ImmutableCardModel this[Tribe tribe]
        {
            get
            {
                // TryGetValue's result is ignored, so a missing key (for example when the node was
                // null and nothing was parsed) and a null slot both return null.
                ImmutableCardModel card;
                TryGetHelperCard(tribe, out card);
                return card;
            }
        }

        /// <summary>
        /// 指定カードが登録されているか判定する.
        /// </summary>
        public bool IsExist(ImmutableCardModel card)
        {
            if (card == null)
            {
                return false;
            }
            // Only the slot for the card's own tribe is checked, and a match needs the same UqId
            // in that slot.
            var h = this[card.Tribe];
            return (h != null && h.UqId == card.UqId);
        }

        private void Parse(JSONNode node)
        {
            if (node == null)
            {
                return;
            }
            // Maps JSON keys to tribes; "evil" maps to Tribe.DEMON.
            var TribeTable = new Dictionary<string, Tribe>()
            {
                {"god", Tribe.GOD},
                {"evil", Tribe.DEMON},
                {"dragon", Tribe.DRAGON},
            };

            foreach (var kvp in TribeTable)
            {
                var cardNode = node[kvp.Key];
                // Every tribe key is written even when its JSON entry is absent, so a parsed model
                // always holds all three keys, some possibly null.
                this.mHelperCards[kvp.Value] = (cardNode == null) ? null : new ImmutableCardModel(cardNode);
            }
        }
    }

    public class MutableHelperModel : ImmutableHelperModel
    {
        public MutableHelperModel(JSONNode node)
            : base(node)
        {
        }

        /// <summary>
        /// ヘルパー情報を設定する.
        /// </summary>
        public void SetHelperCard(ImmutableCardModel card)
        {
            if (card == null)
            {
                return;
            }
            // Overwrites whatever occupied this tribe's slot, and does not look for the same UqId
            // under another tribe.
            mHelperCards[card.Tribe] = card;
        }

        /// <summary>
        /// 指定したIdのヘルパー情報を解除する.
        /// </summary>
        public bool RemoveHelperCardIfExist(string uqId)
        {
            if (uqId == null)
            {
                return false;
            }

            // Scans all slots, skips empty ones, and takes the first helper whose UqId matches.
            var removeCard = mHelperCards.Values.FirstOrDefault(helper =>
            {
                return helper != null && helper.UqId == uqId;
            });

            if (removeCard == null)
            {
                return false;
            }

            // Stores null instead of removing the key, so the indexer still returns null for this
            // tribe.
            mHelperCards[removeCard.Tribe] = null;
            return true;
        }

        /// <summary>
        /// 設定中のヘルパー情報が新しいカードであれば更新する.
        /// </summary>
        public bool UpdateHelperCardIfExist(ImmutableCardModel newCard)
        {
            if (newCard == null)
            {
                return false;
            }

            // 指定したuqId のヘルパーがいるかチェック
            var targetCard = mHelperCards.Values.FirstOrDefault(helper =>
            {
                return helper != null && helper.UqId == newCard.UqId;
            });

            if (targetCard == null)
            {
                return false;
            }

            // With the same tribe the new card replaces the old one. With a changed tribe the old
            // entry is cleared and the new card is not registered anywhere, yet the method still
            // returns true.
            if (targetCard.Tribe == newCard.Tribe)
            {
                SetHelperCard(newCard);
            }
            else
            {
                // 属性が変わっていたら登録を解除
                RemoveHelperCardIfExist(targetCard.UqId);
            }

            return true;
        }
    }
}
