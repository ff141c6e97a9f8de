/*
 * Builds the class match ranking list from the "ranking" array of a JSON node. It exposes the
 * entries through Count, an indexer and a non-generic enumerator. Each array element becomes one
 * entry through the overridable CreateRankingModel, so a subclass can supply its own
 * IClassmatchRanking type. If the node fails validation for "ranking", the list stays empty.
 */
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスはクラスマッチの順位リストを管理します
    /// </summary>
    public class ClassMatchRankingListModel : AppModel, IEnumerable
    {
        /// <summary>
        /// メンバ
        /// </summary>
        List<IClassmatchRanking> mList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">JSONノード</param>
        public ClassMatchRankingListModel(JSONNode node)
        {
            // The list is created before Parse, so a missing or invalid "ranking" key still leaves
            // a usable empty list with Count 0.
            mList = new List<IClassmatchRanking>();
            Parse(node);
        }

        /// <summary>
        /// リストの要素数を取得
        /// </summary>
        /// <value></value>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// リストから任意要素を取得
        /// </summary>
        /// <param name="index"> 要素番号 </param>
        /// <value></value>
        public IClassmatchRanking this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        /// <summary>
        /// foreachで回せるように
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is non-generic, so foreach items come out as object and are cast to
            // the loop's declared type.
            return new ListEnumerator<IClassmatchRanking>(mList);
        }

        /// <summary>
        /// JSONノードの中の個別情報を生成して返します
        /// </summary>
        /// <param name="itemNode">JSONノード</param>
        /// <returns>ランキング情報</returns>
        protected virtual IClassmatchRanking CreateRankingModel(JSONNode itemNode)
        {
            // Called from Parse inside this class's constructor, so an override in a subclass runs
            // before that subclass's own constructor body has set its fields.
            return new ClassMatchRankingModel(itemNode);
        }

        /// <summary>
        /// JSONノードを解析
        /// </summary>
        /// <param name="node">JSONノード</param>
        private void Parse(JSONNode node)
        {
            // On failed validation the method returns early and adds nothing.
            if (!ValidateJSONValue(node, "ranking"))
            {
                return;
            }

            JSONArray rankingArray = node["ranking"].AsArray;

            // Adds one model per array element, in array order.
            foreach (JSONNode itemNode in rankingArray)
            {
                mList.Add(CreateRankingModel(itemNode));
            }
        }
    }
}
