/*
 * Decodes a JSON array of past black-and-white match results into an ordered list of
 * ImmutableBWMatchResultModel entries, readable by index or through foreach.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 白黒対戦IFリザルトリストのモデル
    /// </summary>
    public class ImmutableBWMatchResultListModel : AppModel, IEnumerable
    {
        private List<ImmutableBWMatchResultModel> mList = new List<ImmutableBWMatchResultModel>();

        //  コンストラクタ
        public ImmutableBWMatchResultListModel(JSONNode node)
        {
            // A null node leaves ResultCount at 0.
            if (node == null)
            {
                return;
            }
            // SimpleJSON's AsArray returns null for a node that is not an array, and Parse treats
            // that as an empty list.
            Parse(node.AsArray);
        }

        /// <summary>
        /// 取得した結果の数を取得する
        /// </summary>
        public int ResultCount { get { return mList.Count; } }

        /// <summary>
        /// 白黒リザルトモデルのインデックスアクセス
        /// </summary>
        public ImmutableBWMatchResultModel this[int index]
        {
            get
            {
                // Valid indices run from 0 to ResultCount - 1; List throws
                // ArgumentOutOfRangeException for any other index.
                return mList[index];
            }
        }

        // IEnumerableの実装（要foreach）
        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableBWMatchResultModel>(mList);
        }

        /// <summary>
        /// パースから出力した内容からモデルを生成する
        /// </summary>
        private void Parse(JSONArray ary)
        {
            if (ary == null)
            {
                return;
            }
            foreach (JSONNode n in ary)
            {
                // Entries are kept in array order.
                mList.Add(new ImmutableBWMatchResultModel(n));
            }
        }
    }
}
