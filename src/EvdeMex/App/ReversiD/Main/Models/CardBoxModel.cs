/*
 * Holds the player's card box as an ordered list of card models plus a dictionary of master cards
 * keyed by id. The JSON constructor loads the master cards first, then builds each owned card from
 * its master entry and overlays per-copy fields such as the unique id, flag, acquisition time and
 * busy state. Cards are identified by UqId: lookup, removal, replacement and addition all go
 * through a linear search over the list. A copy gets its own list and master dictionary but shares
 * the card instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックスの情報を取得するためのモデルクラス
    /// </summary>
    public class CardBoxModel : AppModel, ICardBox, IEnumerable
    {
        private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();
        private Dictionary<string, ImmutableCardModel> mMasterCards = new Dictionary<string, ImmutableCardModel>();

        // コンストラクタ
        public CardBoxModel(JSONNode node)
        {
            // Without card_box the box stays empty, and card_master is not read either.
            if (ValidateJSONValue(node, "card_box") == false)
            {
                return;
            }
            // Master cards must be parsed first because ParseCards looks up each owned card's
            // card_master id in mMasterCards.
            ParseMasterCards(node["card_master"].AsArray);
            ParseCards(node["card_box"]["card"]);
        }

        // コンストラクタ
        public CardBoxModel(JSONArray ary)
        {
            // No master cards are loaded on this path, so only entries without card_master can be
            // resolved here.
            ParseCards(ary);
        }

        // コンストラクタ(コピー)
        public CardBoxModel(CardBoxModel other)
        {
            // The new list holds the same card instances as other, so a change to a
            // MutableCardModel made through one box is visible in the other; only the containers
            // are new.
            foreach (ImmutableCardModel card in other)
            {
                mCards.Add(card);
            }
            mMasterCards = other.CopyMasterCards();
        }

        /// <summary>
        /// 持ってるカードのリストを取得する
        /// </summary>
        public IEnumerable<ImmutableCardModel> Cards { get { return mCards; } }

        /// <summary>
        /// 持っているカードの枚数を取得する
        /// </summary>
        public int Count { get { return mCards.Count; } }

        /// <summary>
        /// 指定した部族のカードがあるか
        /// </summary>
        public bool ExistTargetTribe(Tribe tribe)
        {
            // Scans every card and returns true when at least one has the given tribe.
            return Cards.Count(card => card.Tribe == tribe) > 0;
        }

        /// <summary>
        /// UqIDで指定したカードを持っているか
        /// </summary>
        public bool ContainsByUqId(string uqId)
        {
            return SearchIndexByUqId(uqId) >= 0;
        }

        /// <summary>
        /// UqIDから手持ちカードのインデックスを検索する
        /// </summary>
        public int SearchIndexByUqId(string uqId)
        {
            // Null entries are skipped but still counted, so the returned index matches positions
            // in mCards: for cards [A, null, B], a search for B's UqId returns 2. The first match
            // wins, and -1 means not found.
            int idx = 0;
            foreach (ImmutableCardModel card in mCards)
            {
                if (card != null && card.UqId == uqId)
                {
                    return idx;
                }
                ++idx;
            }
            return -1;
        }

        /// <summary>
        /// インデックスを指定して参照
        /// </summary>
        /// <param name="index"></param>
        public ImmutableCardModel this[int index]
        {
            get
            {
                return mCards[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableCardModel>(mCards);
        }

        // コピー
        public Dictionary<string, ImmutableCardModel> CopyMasterCards()
        {
            return mMasterCards.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// コピーしたインスタンスを取得する
        /// </summary>
        public CardBoxModel Copy()
        {
            return new CardBoxModel(this);
        }

        /// <summary>
        /// カードをコストの降順にソート
        /// </summary>
        public void SortByCostOrder()
        {
            // The helper's result replaces mCards and is then reversed in place, so the final
            // order is the helper's COST order read backwards.
            mCards = EvdeMex.App.ReversiD.Main.Helpers.CardSortHelper.Sort(mCards, CardSort.COST);
            mCards.Reverse();
        }

        /// <summary>
        /// カードUqIDから削除
        /// </summary>
        public void RemoveCardsByUqId(List<ImmutableCardModel> cards)
        {
            // Each removal searches again from the start of the list; cards whose UqId is not in
            // the box are ignored.
            foreach (ImmutableCardModel card in cards)
            {
                RemoveCardByUqId(card.UqId);
            }
        }

        /// <summary>
        /// カードUqIDから削除
        /// </summary>
        public void RemoveCardByUqId(string uqId)
        {
            // An unknown UqId leaves the box unchanged.
            int idx = SearchIndexByUqId(uqId);
            if (idx < 0)
            {
                return;
            }
            var target = this[idx];
            mCards.Remove(target);
        }

        /// <summary>
        /// カードを置き換える
        /// </summary>
        public void ReplaceCard(MutableCardModel after)
        {
            // The card is replaced at the matched position, so the order is kept; an unknown UqId
            // changes nothing.
            int idx = SearchIndexByUqId(after.UqId);
            if (idx < 0)
            {
                return;
            }
            mCards[idx] = after;
        }

        /// <summary>
        /// 新規カードを追加する
        /// </summary>
        /// <param name="newCard"></param>
        /// <returns></returns>
        public bool AddNewCard(MutableCardModel newCard)
        {
            // Returns false for a null card, an empty UqId or a UqId already in the box; on
            // success the card is appended at the end.
            if (newCard == null || string.IsNullOrEmpty(newCard.UqId))
            {
                return false;
            }

            if (ContainsByUqId(newCard.UqId))
            {
                return false;
            }

            mCards.Add(newCard);
            return true;
        }

        private void ParseCards(JSONNode node)
        {
            if (node != null)
            {
                JSONArray ary = node.AsArray;
                foreach (JSONNode n in ary)
                {
                    // Entries with card_master are copies of a master card; entries without it are
                    // parsed as full card data in the else branch.
                    string cardMasterId = ParseJSONValue<string>(n, "card_master", null);
                    if (cardMasterId != null)
                    {
                        // The Dictionary indexer throws KeyNotFoundException when the id is not
                        // among the master cards.
                        ImmutableCardModel master = mMasterCards[cardMasterId];
                        var card = new MutableCardModel(master);
                        card.UqId = ParseJSONValue<string>(n, "card_uqid", null);
                        // Flag, get time and busy state are overlaid only when is_busy validates;
                        // otherwise the copy keeps the values from the master-based constructor.
                        if (ValidateJSONValue(n, "is_busy") == true)
                        {
                            card.Flag = CommonDefinition.GetCardFlagByString(n["flag"].Value);
                            card.GetTime = ParseJSONValue<double>(n, "get_time", 0);
                            card.IsBusy = ParseJSONValue<bool>(n, "is_busy", false);
                        }
                        mCards.Add(card);
                    }
                    else
                    {
                        mCards.Add(new MutableCardModel(n));
                    }
                }
            }
        }

        private void ParseMasterCards(JSONArray node)
        {
            if (node == null)
            {
                return;
            }
            foreach (JSONNode n in node)
            {
                ImmutableCardModel card = new MutableCardModel(n);
                // Dictionary.Add throws ArgumentException on a duplicate card id, so master ids
                // must be unique.
                mMasterCards.Add(card.Id, card);
            }
        }
    }
}
