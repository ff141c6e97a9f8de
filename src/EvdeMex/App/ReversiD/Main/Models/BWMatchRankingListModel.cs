/*
 * Decodes a ranking response into the caller's own ranking position and an ordered list of
 * BWMatchRankingModel entries, which callers read by index or through foreach via ListEnumerator.
 */
using System.Collections;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 白黒対戦IFランキングリストのモデル
    /// </summary>
    public class BWMatchRankingListModel : AppModel, IEnumerable
    {
        private System.Collections.Generic.List<BWMatchRankingModel> mList = new System.Collections.Generic.List<BWMatchRankingModel>();

        // コンストラクタ
        public BWMatchRankingListModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 自分のインデックスを取得する
        /// </summary>
        public int MyRanking { get; private set; }

        /// <summary>
        /// 取得した結果の数を取得する
        /// </summary>
        public int ResultCount { get { return mList.Count; } }

        /// <summary>
        /// ランキングモデルのインデックスアクセス
        /// </summary>
        public BWMatchRankingModel this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        // IEnumerableの実装（要foreach）
        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<BWMatchRankingModel>(mList);
        }

        // パース
        private void Parse(JSONNode node)
        {
            // A null node leaves the list empty and MyRanking at 0, whereas a node without
            // my_ranking yields -1.
            if (node == null)
            {
                return;
            }
            MyRanking = ParseJSONValue<int>(node, "my_ranking", -1);
            // Entries are appended in array order, so index 0 is the first element of the ranking
            // array.
            var ary = node["ranking"].AsArray;
            foreach (JSONNode n in ary)
            {
                mList.Add(new BWMatchRankingModel(n));
            }
        }
    }
}
