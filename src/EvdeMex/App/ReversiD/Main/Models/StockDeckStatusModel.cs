/*
 * Summarizes the stored deck pool, parsed once from JSON in the constructor: the oldest deck's id
 * and name, and the pool size. IsFullFavoriteStockDeck is true only when StockCount is exactly 100
 * and OldestDeckName is null. A count of 100 with any name, or a count of 99 with no name, gives
 * false. IsStockEmpty is true only for a count of 0.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// ストックデッキの情報
    /// </summary>
    public class StockDeckStatusModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockDeckStatusModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 識別ID　(デッキNoではない)
        /// </summary>
        /// <value>The identifier.</value>
        public int OldestDeckId { get; private set; }

        /// <summary>
        /// 一番古いデッキ名(すべてのデッキがお気に入りデッキだったら<c>null</c>)
        /// </summary>
        public string OldestDeckName { get; private set; }

        /// <summary>
        /// ストックデッキの保持数
        /// OldestDeckNameがnullでStockCountが上限値と同じだったら新しいお気に入りデッキは作れない
        /// OldestDeckNameがnullでない場合はお気に入り以外のデッキがあるのでお気に入りデッキを作った場合は一番古いものが削除される
        /// </summary>
        public int StockCount { get; private set; }

        /// <summary>
        /// お気に入りデッキですべてが埋まっているか？
        /// </summary>
        public bool IsFullFavoriteStockDeck { get { return StockCount == 100 && OldestDeckName == null; } }

        /// <summary>
        /// ストックデッキが空か？
        /// </summary>
        public bool IsStockEmpty { get { return StockCount == 0; } }

        /// <summary>
        /// パース処理
        /// </summary>
        private void Parse(JSONNode node)
        {
            // 保存されているストックデッキの数
            OldestDeckId = ParseJSONValue(node, "oldest_deck_id", 0);
            // Defaults to null, so a missing key reads the same as the all-favorite case in
            // IsFullFavoriteStockDeck.
            OldestDeckName = ParseJSONValue(node, "oldest_deck_name", (string)null);
            // A missing count reads as 0, which makes IsStockEmpty true.
            StockCount = ParseJSONValue(node, "stock_cnt", 0);
        }
    }
}
