/*
 * Models a deck of up to 16 cards kept as an ordered list, with the leader stored by unique ID
 * rather than by position. A deck is built in one of three ways: empty from a type and number,
 * parsed from JSON, or copied from another ICardDeck. When parsed, trial decks build their own
 * cards from the data, while other decks look cards up in a card box by ID. The cost cap comes
 * from the attached DeckTypeInfoModel, so GetMaxCost and GetIncompleteReasons need Info to be set.
 * Edits go through AddCard, ReplaceCard and RemoveCardByUqId, which find cards with
 * SearchIndexByUqId. When a card is replaced or removed, LeaderCardUqId moves to the replacing
 * card or is cleared.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardDeckModel : AppModel, ICardDeck, IEnumerable
    {
        /// <summary>
        /// AddCard and IsMaxSelected stop at this count, and GetIncompleteReasons demands exactly
        /// this many cards for a usable deck.
        /// </summary>
        public const int CAPACITY = 16; // デッキの枚数最大値
        public DeckType    Type   { get; protected set; }  //デッキの種類
        public DeckTypeInfoModel Info { get; set; } // Servletからもらってくる一部の情報
        public int    No         { get; protected set; }  // 編成番号orお題コース番号
        public string LeaderCardUqId { get; protected set; }  // リーダーカードのユニーク番号

        /// <summary>
        /// Reads straight from the list, so an index outside 0 to Count - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ImmutableCardModel this[int index]
        { get { return mList[index]; } }

        public string DeckName { get; private set; }  // デッキネーム

        // 試練デッキで必要なパラメータ
        public string TrialDeckId { get; protected set; } // 試練デッキID
        public string Description { get; protected set; }
        public string DescriptionAssetBundleName { get; protected set; }

        /// <summary>
        /// Positions matter: indices returned by SearchIndexByUqId are slots in this list, and
        /// ReplaceCard keeps a swapped-in card in the same slot.
        /// </summary>
        protected List<ImmutableCardModel> mList = new List<ImmutableCardModel>();

        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        public List<ImmutableCardModel> ToList()
        {
            // Returns a new list, so adding or removing through it leaves the deck unchanged.
            return mList.ToList();
        }

        public string GetDeckNameDescrption()
        {
            // Also stores the placeholder into a null DeckName as a side effect, so the name stays
            // set for later reads.
            string typeName = DeckHelper.GetDeckTypeName(Type);
            if (DeckName == null)
            {
                DeckName = " - ";
            }
            return typeName + "的" + DeckName;
        }

        // デッキが利用可能かどうか
        public bool Usable()
        {
            // True only with exactly CAPACITY cards, a cost total within GetMaxCost, and a leader
            // whose ID is still in the deck.
            return GetIncompleteReasons().Count == 0;
        }

        // 空かどうか
        public bool IsEmpty()
        {
            return mList.Count == 0;
        }

        // 削除可能かどうか
        // 削除不可の条件は下のいずれかに当てはまった場合
        // ・そもそも空
        // ・お題の編成
        // ・通常デッキの1番目の編成
        public bool Removable()
        {
            if (IsEmpty()) return false;
            if(Type == DeckType.TRIAL_DECK) return false;

            if(Type == DeckType.NORMAL)
            {
                // Normal deck numbers start at 1, so only the first slot is protected: No = 1
                // gives false, No = 2 gives true.
                return No >= 2;
            }

            // Any other type of non-empty deck can be removed.
            return true;
        }

        public virtual ImmutableCardModel GetLeaderCard()
        {
            // The leader is looked up by ID on every call, so it gives null once that card has
            // left the deck.
            int index = GetLeaderCardIndex();
            if (index >= 0)
            {
                return this[index];
            }
            return null;
        }

        public virtual int GetAttackTotal()
        {
            // Cards whose tribe is none of these three add nothing to the total.
            return GetDemonAttackTotal() + GetDragonAttackTotal() + GetGodAttackTotal();
        }

        public int GetGodAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.GOD);
        }

        public int GetDemonAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.DEMON);
        }

        public int GetDragonAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.DRAGON);
        }

        public virtual int GetHPTotal()
        {
            int total = 0;
            // Uses the non-generic enumerator and skips null entries.
            foreach (ImmutableCardModel card in this)
            {
                if (card == null) continue;
                total += card.HP;
            }
            return total;
        }

        public virtual int GetCostTotal()
        {
            int total = 0;
            foreach (ImmutableCardModel card in this)
            {
                if (card == null) continue;
                total += card.Cost;
            }
            return total;
        }

        public virtual int GetMaxCost()
        {
            // If Info was built without JSON this is int.MaxValue, so in effect no cost limit
            // applies.
            return Info.MaxCost;
        }

        public int GetLeaderCardIndex()
        {
            return SearchIndexByUqId(LeaderCardUqId);
        }

        /// <summary>
        /// デッキ内から指定のユニークIDをもつカードのIndexを探す。見つかったらそのインデックスを、見つからなかったら-1を返す
        /// </summary>
        /// <param name="uqId">カードユニークID</param>
        /// <returns>インデックス</returns>
        public int SearchIndexByUqId(string uqId)
        {
            // Null entries are skipped but still counted, so the returned index matches the list
            // slot; the first match wins.
            int index = 0;
            foreach (var card in mList)
            {
                if (card != null && card.UqId == uqId) return index;
                index++;
            }
            return -1;
        }

        public bool Contains(string uqId)
        {
            return SearchIndexByUqId(uqId) >= 0;
        }

        /// <summary>
        /// 指定したカードがを入れ替えた場合、デッキのコストの最大値を超えないかを検証する
        /// </summary>
        /// <param name="beforeCard">入れ替え前のカード</param>
        /// <param name="afterCard">入れ替え後のカード</param>
        /// <returns>最大値を上回らなかったらtrue、上回るならfalse</returns>
        public bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            // Without Info there is no cap to check against, so the swap is reported as not
            // allowed.
            if (Info == null) return false;
            return ValidateMaxCost(beforeCard, afterCard, GetMaxCost());
        }

        public bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard, int maxCost)
        {
            // A null beforeCard means a plain addition. Example: a total of 40, swapping a cost 5
            // card for a cost 8 card, gives 40 - 5 + 8 = 43, which is allowed when maxCost is 43
            // or more; afterCard must not be null.
            int beforCost = beforeCard != null ? beforeCard.Cost : 0;
            int afterCost = afterCard.Cost;
            int diff = GetCostTotal() - beforCost + afterCost;
            return maxCost >= diff;
        }

        public bool IsMaxSelected()
        {
            return mList.Count >= CAPACITY;
        }

        public CardDisableReason SelectableCard(ImmutableCardModel replacingCard, ImmutableCardModel newCard)
        {
            // The order of checks decides which reason is reported: a card already in the deck is
            // BUSY even if the deck is also full.
            var isContain = Contains(newCard.UqId);
            if (isContain) return CardDisableReason.BUSY;

            // A replacing card that is not actually in the deck counts as an addition, so the
            // capacity check applies; a real swap keeps the count unchanged and skips it.
            bool existReplacingCard = replacingCard != null && Contains(replacingCard.UqId);
            if (!existReplacingCard)
            {
                // デッキに存在していないのに最大枚数なら入れれない
                if (IsMaxSelected()) return CardDisableReason.MAX_SELECTED;
            }

            if (IsInvalidSameCardLimit(newCard, replacingCard))
            {
                return CardDisableReason.SAME_CARD_LIMIT;
            }

            if ((!ValidateMaxCost(replacingCard, newCard)))
            {
                return CardDisableReason.MAX_COST;
            }

            return CardDisableReason.OK;
        }

        public virtual List<IncompleteDeckReason> GetIncompleteReasons()
        {
            List<IncompleteDeckReason> list = new List<IncompleteDeckReason>();

            // The checks are independent, so an empty deck gets EMPTY, SHORT_CARD and LEADER_CARD
            // together.
            if (IsEmpty()) list.Add(IncompleteDeckReason.EMPTY);

            if (mList.Count != CAPACITY) list.Add(IncompleteDeckReason.SHORT_CARD);

            // A total equal to the cap is allowed; for example, cap 100 with total 100 passes.
            if (GetMaxCost() < GetCostTotal()) list.Add(IncompleteDeckReason.COST_OVER);

            if (GetLeaderCard() == null) list.Add(IncompleteDeckReason.LEADER_CARD);

            return list;
        }

        public CardDeckModel MutableCopy()
        {
            // Goes through the ICardDeck constructor, which copies the fields and Info reference
            // and takes a fresh list of the same cards.
            return new CardDeckModel((ICardDeck)this);
        }

        public IEnumerator GetEnumerator()
        {
            // The foreach loops over this instance use this non-generic enumerator; the generic
            // one below hands out the list's own enumerator.
            return new ListEnumerator<ImmutableCardModel>(mList);
        }

        IEnumerator<ImmutableCardModel> IEnumerable<ImmutableCardModel>.GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        public CardDeckModel()
        {

        }

        public CardDeckModel(DeckType deckType, int deckNo, DeckTypeInfoModel typeInfo = null)
        {
            No = deckNo;
            Type = deckType;
            if (typeInfo == null)
            {
                // Built without JSON, so the cap falls back to int.MaxValue.
                Info = new DeckTypeInfoModel(Type);
            }
            else
            {
                if (typeInfo.Type != Type)
                {
                    new Exception("DeckType is mismatch.Check your code.");
                }
                Info = typeInfo;
            }
            // Gives the default name from No, e.g. "編組01" for deck 1.
            SetDeckName(null);
        }

        public CardDeckModel(DeckType deckType, JSONNode node, ICardBox cardBox = null)
        {
            // Set before parsing because the branch below depends on the type.
            Type = deckType;
            if (deckType == DeckType.TRIAL_DECK)
            {
                ParseTrial(node);
            }
            else
            {
                // Non-trial decks take their cards from cardBox, so one is needed here.
                Parse(node, cardBox);
            }
            // Runs after parsing, so a missing name falls back to a default built from the parsed
            // No.
            SetDeckName(ParseJSONValue<string>(node, "name", null));
        }

        /// <summary>
        /// Info is shared with the source deck rather than rebuilt; the name is set again because
        /// the chained constructor applied the default.
        /// </summary>
        public CardDeckModel(ICardDeck other) : this(other.Type, other.No, other.Info)
        {
            LeaderCardUqId = other.LeaderCardUqId;
            TrialDeckId = other.TrialDeckId;
            Description = other.Description;
            DescriptionAssetBundleName = other.DescriptionAssetBundleName;
            SetDeckName(other.DeckName);

            mList = other.ToList();
        }

        /// <summary>
        /// 簡易チュートリアル用の専用コンストラクタ
        /// 初回プレイ用に作成：初預かり受け取り時に自動生成する
        /// </summary>
        /// <param name="cards">引き継ぎデータ</param>
        /// <returns>初回プレイ用の生成データ</returns>
        public static CardDeckModel CreateFirstPlay(JSONArray cards)
        {
            // Cards are added in array order and the last one parsed becomes the leader; AddCard
            // drops duplicate IDs and anything beyond CAPACITY.
            var model = new CardDeckModel(DeckType.NORMAL, 1, null);

            var length = cards.Count;
            MutableCardModel card = null;
            for (int i = 0; i < length; i++)
            {
                card = new MutableCardModel(cards[i]);
                model.AddCard(card);
            }

            model.ChangeLeaderCard(card.UqId);

            return model;
        }

        public void ChangeLeaderCard(string uqId)
        {
            // The ID is not checked against the deck; GetLeaderCard returns null until a card with
            // that ID is present.
            LeaderCardUqId = uqId;
        }

        public void ReplaceCard(ImmutableCardModel before, ImmutableCardModel after)
        {
            if (before == null) return;
            int index = SearchIndexByUqId(before.UqId);
            if (index < 0) return;
            ReplaceCardAtIndex(index, after);
        }

        public void ReplaceCard(ImmutableCardModel after)
        {
            // Swaps in a new instance of a card already in the deck, matched by its own ID;
            // nothing happens if no card has that ID.
            if (after == null) return;
            int index = SearchIndexByUqId(after.UqId);
            if (index < 0) return;
            ReplaceCardAtIndex(index, after);
        }

        public void AddCard(ImmutableCardModel card)
        {
            // Silently ignores a full deck, a null card or a card already present by ID;
            // SelectableCard reports these cases as MAX_SELECTED and BUSY instead.
            if (mList.Count >= CAPACITY) return;
            if (card == null) return;
            int index = SearchIndexByUqId(card.UqId);
            if (index >= 0) return;

            mList.Add(card);
        }

        public void RemoveCardByUqId(string uqId)
        {
            int index = SearchIndexByUqId(uqId);
            if (index == -1) return;
            mList.RemoveAt(index);
            // Removing the leader clears it, so GetIncompleteReasons then reports LEADER_CARD.
            if (LeaderCardUqId == uqId) LeaderCardUqId = null;
        }

        public void ClearAll()
        {
            LeaderCardUqId = null;
            mList.Clear();
        }

        public void ChangeDeckName(string newName)
        {
            // お題デッキの場合は名前の変更を不可
            if (Type == DeckType.TRIAL_DECK) return;
            SetDeckName(newName);
        }

        public void ApplyElementCorrection(IElementCorrection elementCorrection)
        {
            if (elementCorrection == null) return;

            // Overwrites HP and ATK on each card in place, so every card must be a
            // MutableCardModel, and the earlier values are lost.
            foreach (ImmutableCardModel card in this)
            {
                MutableCardModel m = card as MutableCardModel;
                m.HP = DeckHelper.GetSpecialHP(elementCorrection, card);
                m.ATK = DeckHelper.GetSpecialATK(elementCorrection, card);
            }
        }

        protected virtual ImmutableCardModel CreateCard(JSONNode node)
        {
            // Overridable factory used only by ParseTrial, which builds cards from JSON instead of
            // taking them from a card box.
            return new MutableCardModel(node);
        }

        protected void SetDeckName(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                // Null or empty names fall back to the deck number padded to two digits: No = 3
                // gives "編組03", No = 12 gives "編組12".
                DeckName = "編組" + No.ToString().PadLeft(2, '0');
            }
            else
            {
                DeckName = newName;
            }
        }

        private void Parse(JSONNode node, ICardBox cardBox)
        {
            if (node == null) return;
            No = ParseJSONValue<int>(node, "deck_no", 0);
            // Read as-is, even if the card it names is missing from cardBox below.
            LeaderCardUqId = ParseJSONValue<string>(node, "leader_card_uqid");
            var nodes = node["card_uqid"].AsArray;
            foreach (JSONNode node2 in nodes)
            {
                string uqId = node2.Value;
                // IDs missing from the box are dropped, so the deck can end up shorter than the ID
                // list; no capacity or duplicate check is made here.
                int index = cardBox.SearchIndexByUqId(uqId);
                if (index < 0)
                {
                    continue;
                }
                var card = cardBox[index];
                mList.Add(card);
            }
        }

        private void ParseTrial(JSONNode node)
        {
            No = ParseJSONValue<int>(node, "deck_no", 0);
            TrialDeckId = ParseJSONValue<string>(node, "trial_deck_id");
            DescriptionAssetBundleName = ParseJSONValue<string>(node, "desc_asset");
            Description = ParseJSONValue<string>(node, "desc", string.Empty);
            var nodes = node["card"].AsArray;
            foreach (JSONNode node2 in nodes)
            {
                // Every entry becomes a card with no duplicate or capacity check.
                var card = CreateCard(node2);
                mList.Add(card);
            }
            // 試練デッキはリーダーカード固定
            LeaderCardUqId = mList[0].UqId;
        }

        private int CalculateAttackTotalByTribe(Tribe tribe)
        {
            int total = 0;
            foreach (var card in mList)
            {
                if (card == null) continue;
                if (card.Tribe == tribe)
                {
                    total += card.ATK;
                }
            }
            return total;
        }

        private bool IsInvalidSameCardLimit(ImmutableCardModel newCard, ImmutableCardModel replacingCard)
        {
            // Counts the deck's cards that share newCard's RootCardId, leaving out the card being
            // replaced, and fails as soon as the count reaches newCard.DeckLimitCount. Example:
            // with a limit of 2 and two matching cards already in the deck, a plain add fails, but
            // it passes when one of those two is replacingCard.
            int rootcard = 0;

            foreach (ImmutableCardModel card in mList)
            {
                // 置き換えるカードは含めない
                if (replacingCard == card) continue;
                if (newCard.RootCardId == card.RootCardId)
                {
                    // 同じ種類のカードが制限値に達した場合Trueを返す
                    rootcard++;
                    if (rootcard >= newCard.DeckLimitCount)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void ReplaceCardAtIndex(int index, ImmutableCardModel afterCard)
        {
            // リーダー入れ替えが入ってきたときの処理
            if (this[index] != null && LeaderCardUqId == this[index].UqId)
            {
                // This check must run before the slot is overwritten, while the old ID can still
                // be compared; the leader then follows the slot to afterCard.
                ChangeLeaderCard(afterCard.UqId);
            }

            if (index >= mList.Count) return;
            mList[index] = afterCard;
        }
    }
}
