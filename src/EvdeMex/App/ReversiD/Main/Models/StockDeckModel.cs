/*
 * Holds a saved deck entry, parsed from a summary JSON node in the constructor. An optional second
 * pass through ParseDetail fills the card list. The summary supplies the totals returned by the
 * GetAttackTotal, GetHPTotal and GetCostTotal overrides, so these report the stored numbers
 * whether or not cards have been loaded, and ParseDetail leaves them unchanged. GetLeaderCard
 * returns the leader model from the summary, while ParseDetail sets LeaderCardUqId separately.
 * ChangeFavorite and ChangeComment only update the in-memory values.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 各種デッキモデル
    /// </summary>
    public class StockDeckModel : CardDeckModel, IStockDeck
    {
        /// <summary>
        /// 攻撃オーラ
        /// </summary>
        private int mAttackTotal;
        
        /// <summary>
        /// HPオーラ
        /// </summary>
        private int mHPTotal;
        
        /// <summary>
        /// コスト合計
        /// </summary>
        private int mCostTotal;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockDeckModel(JSONNode node)
        {
            // Only summary fields are read here; the cards come from ParseDetail.
            Parse(node);
        }

        /// <summary>
        /// 識別ID　(デッキNoではない)
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; private set; }

        /// <summary>
        /// お気に入りであれば true
        /// </summary>
        public bool Favorite { get; protected set; }

        /// <summary>
        /// 保存日時（UnixTimestamp）
        /// </summary>
        public double SaveTime { get; private set; }

        /// <summary>
        /// コメント
        /// </summary>
        public string Comment { get; protected set; }

        /// <summary>
        /// リーダーカードModel
        /// </summary>
        public ICard LeaderCard { get; private set; }

        /// <summary>
        /// 総攻撃オーラ
        /// </summary>
        /// <returns></returns>
        public override int GetAttackTotal() { return mAttackTotal; }

        /// <summary>
        /// 総HPオーラ
        /// </summary>
        /// <returns></returns>
        public override int GetHPTotal() { return mHPTotal; }

        /// <summary>
        /// 総コスト
        /// </summary>
        /// <returns></returns>
        public override int GetCostTotal() { return mCostTotal; }

        /// <summary>
        /// リーダーカード
        /// </summary>
        /// <returns></returns>
        public override ImmutableCardModel GetLeaderCard() { return (ImmutableCardModel)LeaderCard; }

        /// <summary>
        /// お気に入りを変更
        /// </summary>
        public void ChangeFavorite(bool newFavorite)
        {
            Favorite = newFavorite;
        }

        /// <summary>
        /// コメントを変更
        /// </summary>
        /// <param name="newComment"></param>
        public void ChangeComment(string newComment)
        {
            Comment = newComment;
        }

        /// <summary>
        /// デッキ詳細用のパース
        /// </summary>
        /// <param name="node"></param>
        public void ParseDetail(JSONNode node)
        {
            // Clearing first lets ParseDetail run again without duplicating cards.
            mList.Clear();
            LeaderCardUqId = ParseJSONValue<string>(node, "leader_card_uqid");

            // デッキデータがあったら使い作る
            if (node["card"] != null)
            {
                var cardArrayNode = node["card"].AsArray;
                // The card array and the card_uqid array are paired by index, so entry i of
                // card_uqid must belong to entry i of card.
                for (int i = 0; i < cardArrayNode.Count; i++)
                {
                    // カードモデル作成
                    MutableCardModel card = CreateCard(cardArrayNode[i]) as MutableCardModel;
                    card.UqId = node["card_uqid"][i].Value;
                    mList.Add(card);
                }
            }
        }

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        private void Parse(JSONNode node)
        {
            // 識別ID
            Id = ParseJSONValue(node, "deck_id", 0);
            // A missing save_time reads as -1, which keeps an absent time apart from a zero
            // timestamp.
            SaveTime = ParseJSONValue(node, "save_time", -1d);
            Type = ParseEnum(node, "deck_type", DeckType.NORMAL);
            // Info follows the parsed Type, so a missing deck_type gives NORMAL rules.
            Info = new DeckTypeInfoModel(Type);
            // デッキ名
            SetDeckName(ParseJSONValue(node, "name", string.Empty));
            // コメント
            Comment = ParseJSONValue(node, "comment", string.Empty);
            // お気に入り
            Favorite = ParseJSONValue(node, "favorite", false);

            // リーダーカード
            if (ValidateJSONValue(node, "leader_card"))
            {
                // Without leader_card, the property stays null and GetLeaderCard returns null.
                LeaderCard = new ImmutableCardModel(node["leader_card"]);
            }

            // デッキマスター
            DeckMaster = ParseEnum(node, "deck_master", DeckMaster.UNKNOWN);

            // デッキコスト
            mCostTotal = ParseJSONValue(node, "deck_cost", 0);
            // Missing totals read as 0.
            mHPTotal = ParseJSONValue(node, "total_hp", 0);
            mAttackTotal = ParseJSONValue(node, "total_attack", 0);
        }

        /// <summary>
        /// デッキマスターの取得
        /// </summary>
        public DeckMaster DeckMaster { get; private set; }
    }
}
