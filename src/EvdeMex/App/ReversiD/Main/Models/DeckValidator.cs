/*
 * Parses a user's card box and several deck lists from one JSON node, then keeps them consistent
 * as cards and decks change. The card box is copied and each card's Cost, HP and ATK are backed up
 * by UqId. The copy's stats are then rewritten for the target deck type through DeckHelper, and
 * every type switch restores the backup first. mDeckDics maps deck types to their lists, and
 * mAllDeckList flattens those lists for leader, containment and busy-flag searches. Adding,
 * replacing or removing a card updates the box, the backup and each deck list.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// デッキバリデーター
    /// </summary>
    public class DeckValidator
    {
        /// <summary>
        /// カードリスト
        /// </summary>
        private CardBoxModel mCostOrderCardBox;

        /// <summary>
        /// デッキのディクショナリー
        /// </summary>
        private Dictionary<DeckType, CardDeckListModel> mDeckDics = new Dictionary<DeckType, CardDeckListModel>();

        /// <summary>
        /// すべてのデッキリスト
        /// </summary>
        private List<CardDeckModel> mAllDeckList = new List<CardDeckModel>();

        /// <summary>
        /// カードのバックアップ
        /// </summary>
        private Dictionary<string, BackUpCard> mBackUpCards = new Dictionary<string, BackUpCard>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeckValidator(DeckType deckType, SimpleJSON.JSONNode node)
        {
            // Every other member reads the card box and the deck maps, so construction parses
            // before any of them can be used.
            Parse(deckType, node);
        }

        /// <summary>
        /// カードボックス
        /// </summary>
        public ICardBox CardBox
        {
            // Exposes the cost-ordered copy; after a switch to a non-trial deck type, its Cost,
            // ATK and HP hold the type-corrected values, not the parsed ones.
            get { return mCostOrderCardBox; }
        }

        /// <summary>
        /// 編集対象となるDeckTypeだったらTrue
        /// </summary>
        public bool EditableTargetDeckType
        {
            // Re-evaluated on every read from the current TargetDeckType.
            get { return DeckHelper.EditableDeckType(TargetDeckType); }
        }

        /// <summary>
        /// 対象となるDeckType
        /// </summary>
        public DeckType TargetDeckType { get; private set; }

        /// <summary>
        /// 対象となるデッキリストモデル
        /// </summary>
        public CardDeckListModel TargetDeckList { get; private set; }

        /// <summary>
        /// カップ戦のデッキが含まれているか？
        /// </summary>
        public bool HasCupDeckList { get { return mDeckDics.ContainsKey(DeckType.CUP); } }

        /// <summary>
        /// クラスマッチのデッキが含まれているか？
        /// </summary>
        public bool HasClassMatchDeckList { get { return mDeckDics.ContainsKey(DeckType.CLASS_MATCH); } }

        /// <summary>
        /// タワーのデッキが含まれているか？
        /// </summary>
        public bool HasTowerDeckList { get { return mDeckDics.ContainsKey(DeckType.TOWER); } }

        /// <summary>
        /// お試し用のデッキが含まれているか？
        /// </summary>
        public bool HasTrialDeckList { get { return TrialDeckList != null && TrialDeckList.DeckCount > 0; } }

        /// <summary>
        /// 試用デッキリストモデル
        /// </summary>
        public CardDeckListModel TrialDeckList { get; private set; }

        /// <summary>
        /// ストックデッキの状況
        /// </summary>
        public StockDeckStatusModel StockDeckStatus { get; set; }

        /// <summary>
        /// ターゲットとなるデッキタイプ交換
        /// </summary>
        /// <param name="newDeckType"></param>
        public void ChangeTargetDeckType(DeckType newDeckType)
        {
            // Takes the same path that Parse ends with: restore the backed-up stats, apply the new
            // type's corrections, then re-sort.
            UpdateTargetDeckType(newDeckType);
        }

        /// <summary>
        /// デッキリストモデルを返します
        /// </summary>
        /// <param name="deckType"></param>
        /// <returns></returns>
        public CardDeckListModel GetDeckListModel(DeckType deckType)
        {
            // お試しデッキの場合
            if (deckType == DeckType.TRIAL_DECK)
            {
                // The trial list lives outside mDeckDics, so it is found here and never in
                // mAllDeckList searches.
                return TrialDeckList;
            }

            // 対象となるデッキリストモデルを返却
            if (mDeckDics.ContainsKey(deckType))
            {
                return mDeckDics[deckType];
            }

            // Types with no parsed list, such as CUP when the JSON had no cup_deck, give null;
            // callers such as ChangeCardDeck and UpdateCardBoxByTypeInfo check for it.
            return null;
        }

        /// <summary>
        /// すべてのカードリストを取得します
        /// </summary>
        /// <returns></returns>
        public List<ImmutableCardModel> GetAllCardList()
        {
            // ToList builds a new list, so adding to or removing from the result leaves the card
            // box untouched.
            return CardBox.Cards.ToList();
        }

        /// <summary>
        /// すべてのデッキリストを取得
        /// </summary>
        /// <returns></returns>
        public List<ICardDeck> GetAllDeckList()
        {
            // Returns a fresh list typed as ICardDeck; changing its membership does not change
            // mAllDeckList.
            var list = new List<ICardDeck>();
            foreach (var data in mAllDeckList)
            {
                list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// 対象となるカードデッキを変更
        /// </summary>
        /// <param name="newDeck"></param>
        public void ChangeCardDeck(CardDeckModel newDeck)
        {
            if (newDeck == null)
            {
                // A null deck is ignored without touching the lists or the busy flags.
                return;
            }

            // The new deck's own Type picks the list to update, so a TRIAL_DECK deck goes to
            // TrialDeckList.
            var deckList = GetDeckListModel(newDeck.Type);
            if (deckList != null)
            {
                deckList.ChangeCardDeck(newDeck);
            }

            // Decks are matched on Type and No together; when nothing matches, mAllDeckList is
            // left as it is and the deck is not appended.
            var index = mAllDeckList.FindIndex(item => item.Type == newDeck.Type && item.No == newDeck.No);
            if (index >= 0)
            {
                mAllDeckList[index] = newDeck;
            }

            // カードが使われているか、デッキの中身を取得します
            foreach (MutableCardModel card in CardBox)
            {
                // Busy flags are rebuilt for every card because the swapped deck may have added or
                // dropped cards. A card is busy when any deck in mAllDeckList holds its UqId. The
                // foreach casts each box item to MutableCardModel, so an item of another type
                // throws InvalidCastException.
                var deck = GetIncludeDeck(card);
                card.IsBusy = deck != null;
            }
        }

        /// <summary>
        /// カードが含まれているかを保有を取得する
        /// </summary>
        /// <param name="uqId"></param>
        /// <returns></returns>
        public bool ExistCard(string uqId)
        {
            // A negative index means the UqId is not in the box.
            return mCostOrderCardBox.SearchIndexByUqId(uqId) >= 0;
        }

        /// <summary>
        /// カードを追加します
        /// </summary>
        /// <param name="newCard"></param>
        public void AddNewCard(MutableCardModel newCard)
        {
            // Nothing else happens when the box refuses the card. Otherwise the box is re-sorted
            // so the new card's cost lands in order, and the card's current values are recorded as
            // its baseline for later restores.
            if (mCostOrderCardBox.AddNewCard(newCard))
            {
                mCostOrderCardBox.SortByCostOrder();
                AddBackUp(newCard);
            }
        }

        /// <summary>
        /// カードを削除します
        /// </summary>
        /// <param name="uqId"></param>
        public void RemoveCardByUqId(string uqId)
        {
            // Removes the card from the box, then from each list in mDeckDics; the trial list sits
            // outside mDeckDics and is not touched.
            mCostOrderCardBox.RemoveCardByUqId(uqId);

            // ToList takes a snapshot of the values before iterating, and null lists are skipped.
            mDeckDics.Values.ToList().ForEach(deckList =>
            {
                if (deckList != null)
                {
                    deckList.RemoveCardByUqId(uqId);
                }
            });

            // お供を外しておく
            UserManager.Instance.RemoveHelperIfExists(uqId);
        }

        /// <summary>
        /// カードを置き換えます
        /// </summary>
        /// <param name="after"></param>
        public void ReplaceCard(MutableCardModel after)
        {
            mCostOrderCardBox.ReplaceCard(after);
            // The replacement may carry a different cost, so the box is re-sorted; its backup
            // entry is then overwritten with the new values under the same UqId.
            mCostOrderCardBox.SortByCostOrder();
            AddBackUp(after);

            UserManager.Instance.UpdateCardIfRequired(after);

            // Every list in mDeckDics receives the replacement; TrialDeckList is not among them.
            mDeckDics.Values.ToList().ForEach(deckList =>
            {
                if (deckList != null)
                {
                    deckList.ReplaceCard(after);
                }
            });
        }

        /// <summary>
        /// リーダーカードとして設定されているカードかを確認します
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public bool IsUsingLeaderCard(ImmutableCardModel card)
        {
            if (card == null)
            {
                return false;
            }
            // Compares by UqId against each deck's leader; decks without a leader contribute
            // nothing.
            return GetAllLeaderCards().Any(item => card.UqId == item.UqId);
        }

        /// <summary>
        /// 対カードがリーダーカードとして使われているデッキ名を返却します
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public string GetUsingDeckNameAsLeader(ImmutableCardModel card)
        {
            if (card == null)
            {
                return null;
            }
            
            // Returns the description of the first deck, in mAllDeckList order, whose
            // LeaderCardUqId matches, so a card that leads several decks reports only the first.
            foreach (var deck in mAllDeckList)
            {
                if (card.UqId == deck.LeaderCardUqId)
                {
                    return deck.GetDeckNameDescrption();
                }
            }
            return null;
        }

        /// <summary>
        /// 対象となるカードが含まれるデッキを返します
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public ICardDeck GetIncludeDeck(ImmutableCardModel card)
        {
            // The card must not be null, because its UqId is read without a check; the first deck
            // in mAllDeckList order that contains it is returned.
            foreach (var deck in mAllDeckList)
            {
                var index = deck.SearchIndexByUqId(card.UqId);
                if (index >= 0)
                {
                    return deck;
                }
            }
            return null;
        }

        /// <summary>
        /// カードが使われているデッキ名を返却します
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public string GetUsingDeckName(ImmutableCardModel card)
        {
            if (card == null)
            {
                return null;
            }

            var deck = GetIncludeDeck(card);
            if (deck != null)
            {
                return deck.GetDeckNameDescrption();
            }

            // いずれかのデッキには含まれているが、対象が見つからない場合
            if (card.IsBusy)
            {
                // Reached when the card's IsBusy flag is set but no deck in mAllDeckList holds its
                // UqId; a card that is neither busy nor found gives null.
                return "??";
            }

            return null;
        }

        /// <summary>
        /// 新規デッキが作成可能か確認を行います
        /// </summary>
        /// <returns></returns>
        public bool IsCreatableNormalDeck(List<ImmutableCardModel> excepts)
        {
            // Simulates building a NORMAL deck (No 1, using the NORMAL list's Info) from the box
            // in its current cost order, skipping the excepts. Parse always creates
            // mDeckDics[NORMAL], and excepts must not be null.
            var ok = false;
            var deckTypeInfo = mDeckDics[DeckType.NORMAL].Info;
            var newDeck = new CardDeckModel(DeckType.NORMAL, 1, deckTypeInfo);
            foreach (ImmutableCardModel card in CardBox)
            {
                // 対象を除外した場合
                if (excepts.Any(expect => expect.UqId == card.UqId))
                {
                    continue;
                }

                // このカードは使えるか？
                var disableReason = newDeck.SelectableCard(null, card);
                // Only cards the temporary deck accepts are added, and the first card added
                // becomes its leader.
                if (disableReason == CardDisableReason.OK)
                {
                    // 追加を行います
                    newDeck.AddCard(card);
                    if (newDeck.GetLeaderCard() == null)
                    {
                        // リーダーを使っていない場合は自動で設定しておく
                        newDeck.ChangeLeaderCard(card.UqId);
                    }
                }

                // この時点で構築可能か？確認を行います
                var reasons = newDeck.GetIncompleteReasons();
                // Completeness is rechecked after each box card, whether or not it was added. For
                // a box of A, B, C with A excepted, B is added and made leader, and C is tried if
                // reasons remain. The result is false if the box runs out first, including when
                // the box is empty.
                ok = reasons.Count == 0;

                // 構築が可能になったら終了
                if (ok)
                {
                    break;
                }
            }

            return ok;
        }

        /// <summary>
        /// 対象リストのうちカードボックスにないものを探し名称リストとして返却する
        /// </summary>
        /// <returns></returns>
        public List<string> GetNotExistCardNames(List<ImmutableCardModel> sourceList)
        {
            var names = new List<string>();
            // A null source yields an empty list, not null.
            if (sourceList == null)
            {
                return names;
            }

            foreach (var data in sourceList)
            {
                var index = mCostOrderCardBox.SearchIndexByUqId(data.UqId);
                if (index < 0)
                {
                    // Each source entry whose UqId is missing from the box adds its Name_JP, so a
                    // missing card that appears twice adds its name twice.
                    names.Add(data.Name_JP);
                }
            }

            return names;
        }

        /// <summary>
        /// パース処理
        /// </summary>
        protected void Parse(DeckType targetDeckType, SimpleJSON.JSONNode node)
        {
            // ストックデッキの読み込みを行います
            StockDeckStatus = new StockDeckStatusModel(node["stock_deck"]);

            // カードボックス
            var cardBox = new CardBoxModel(node);
            // The deck lists below are built from the parsed cardBox, while stat corrections and
            // sorting act on this copy. The backup that follows reads the copy before any type
            // correction, so its baseline is the parsed values.
            mCostOrderCardBox = cardBox.Copy();

            // ロスト防止用にバックアップを行います
            SetUpBackup();

            // 通常デッキ
            mDeckDics[DeckType.NORMAL] = CreateDeckList(DeckType.NORMAL, node["deck"], cardBox);

            // カップ戦デッキ
            if (AppModel.ValidateJSONValue(node, "cup_deck"))
            {
                // Optional lists are created only when their JSON key validates, and
                // HasCupDeckList and the similar properties report exactly this.
                mDeckDics[DeckType.CUP] = CreateDeckList(DeckType.CUP, node["cup_deck"], cardBox);
            }

            // クラスマッチデッキ
            if (AppModel.ValidateJSONValue(node, "class_match_deck"))
            {
                mDeckDics[DeckType.CLASS_MATCH] = CreateDeckList(DeckType.CLASS_MATCH, node["class_match_deck"], cardBox);
            }

            // タワーデッキ
            if (AppModel.ValidateJSONValue(node, "tower_deck"))
            {
                mDeckDics[DeckType.TOWER] = CreateDeckList(DeckType.TOWER, node["tower_deck"], cardBox);
            }

            // お試し
            if (AppModel.ValidateJSONValue(node, "trial_deck"))
            {
                // The trial list gets no card box and stays outside mDeckDics, so mAllDeckList,
                // card removal and card replacement all skip it.
                TrialDeckList = CreateDeckList(DeckType.TRIAL_DECK, node["trial_deck"], null);
            }

            // すべてのデッキをまとめます
            foreach (var deckListModel in mDeckDics.Values)
            {
                foreach (ICardDeck deckModel in deckListModel)
                {
                    // mAllDeckList flattens every list in mDeckDics so deck searches need only one
                    // loop; it is built once here and afterwards only replaced entry by entry in
                    // ChangeCardDeck.
                    mAllDeckList.Add(deckModel as CardDeckModel);
                }
            }

            // 変更の実行
            UpdateTargetDeckType(targetDeckType);
        }

        /// <summary>
        /// デッキの作成
        /// </summary>
        /// <param name="deckType"></param>
        /// <param name="node"></param>
        /// <param name="cardBox"></param>
        /// <returns></returns>
        private CardDeckListModel CreateDeckList(DeckType deckType, SimpleJSON.JSONNode node, CardBoxModel cardBox)
        {
            return new CardDeckListModel(deckType, node, cardBox);
        }

        /// <summary>
        /// ターゲットとなるデッキタイプの更新
        /// </summary>
        /// <param name="newDeckType"></param>
        private void UpdateTargetDeckType(DeckType newDeckType)
        {
            // Sorting comes after the stat update because corrected costs can change the order.
            UpdateCardBoxByTypeInfo(newDeckType);

            // コストオーダー
            SortCardBoxByCostOrder();
        }

        private void SortCardBoxByCostOrder()
        {
            mCostOrderCardBox.SortByCostOrder();
        }

        /// <summary>
        /// モデルレベル計算後からフィールド側の数値を補正します
        /// </summary>
        /// <param name="targetDeckType"></param>
        private void UpdateCardBoxByTypeInfo(DeckType targetDeckType)
        {
            // ローカルと一緒の場合
            if (TargetDeckType == targetDeckType)
            {
                // Asking for the current type changes nothing: stats, TargetDeckList and backups
                // stay as they are.
                return;
            }

            // 取得ができない場合
            var newDeckList = GetDeckListModel(targetDeckType);
            if (newDeckList == null)
            {
                // A type that was never parsed leaves the current target and the corrected stats
                // untouched.
                return;
            }

            // デッキ交換することで起きる変化を数値に反映させます
            RestoreByBackup();
            // Stats were just reset to the backed-up baseline, so the corrections below start from
            // the parsed values instead of from the previous type's results.
            TargetDeckType = targetDeckType;
            TargetDeckList = newDeckList;

            // お試しデッキの場合
            if (TargetDeckList.IsTrial)
            {
                // Trial decks keep the baseline values, with no type correction.
                return;
            }

            // 各モデルの再計算
            foreach (MutableCardModel card in mCostOrderCardBox)
            {
                // Cost uses the full deck-type Info, while ATK and HP use only its
                // ElementCorrection.
                card.Cost = DeckHelper.GetSpecialCost(TargetDeckList.Info, card);
                card.ATK = DeckHelper.GetSpecialATK(TargetDeckList.Info.ElementCorrection, card);
                card.HP = DeckHelper.GetSpecialHP(TargetDeckList.Info.ElementCorrection, card);
            }
        }

        /// <summary>
        /// バックアップデータ作成
        /// </summary>
        private void SetUpBackup()
        {
            // Clearing first drops entries for cards that are no longer in the box.
            mBackUpCards.Clear();
            foreach (MutableCardModel card in mCostOrderCardBox)
            {
                AddBackUp(card);
            }
        }

        /// <summary>
        /// バックアップデータ作成
        /// </summary>
        /// <param name="card"></param>
        private void AddBackUp(ImmutableCardModel card)
        {
            var backupCard = new BackUpCard();
            backupCard.Cost = card.Cost;
            backupCard.HP = card.HP;
            backupCard.ATK = card.ATK;

            // The indexer overwrites an existing entry for the same UqId, so AddNewCard and
            // ReplaceCard can refresh a baseline without the exception that Add would raise.
            mBackUpCards[card.UqId] = backupCard;
        }

        /// <summary>
        /// バックアップで上書き
        /// </summary>
        private void RestoreByBackup()
        {
            foreach (MutableCardModel card in mCostOrderCardBox)
            {
                // Cards without a backup entry keep their current values.
                if (mBackUpCards.ContainsKey(card.UqId))
                {
                    card.Cost = mBackUpCards[card.UqId].Cost;
                    card.HP = mBackUpCards[card.UqId].HP;
                    card.ATK = mBackUpCards[card.UqId].ATK;
                }
            }
        }

        /// <summary>
        /// デッキにカードが１枚も入っていないかを行います
        /// </summary>
        /// <returns><c>true</c>, if all decks empty was tested, <c>false</c> otherwise.</returns>
        public bool Test_IsAllDecksEmpty()
        {
            // Only decks in mAllDeckList are checked, so trial decks are ignored, and an empty
            // deck list gives true.
            foreach (var deckModel in mAllDeckList)
            {
                if (!deckModel.IsEmpty())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// リーダーカードの登録数を取得する
        /// </summary>
        /// <returns>The leader card count.</returns>
        public int Test_LeaderCardCount()
        {
            // リーダーカードの登録がいくつあるか
            return GetAllLeaderCards().Count;
        }

        /// <summary>
        /// リーダーカードに設定されているカードを返却します
        /// </summary>
        /// <returns></returns>
        private List<ImmutableCardModel> GetAllLeaderCards()
        {
            var list = new List<ImmutableCardModel>();

            // Follows mAllDeckList order; a card that leads several decks appears once per deck,
            // and Test_LeaderCardCount counts each appearance.
            foreach (var deck in mAllDeckList)
            {
                // リーダーの登録などをしなかった場合などはnullの場合があるので切る
                var leaderCard = deck.GetLeaderCard();
                if (leaderCard != null)
                {
                    list.Add(leaderCard);
                }
            }

            return list;
        }
    }
}
