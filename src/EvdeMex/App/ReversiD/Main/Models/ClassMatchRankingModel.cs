/*
 * Parses one class match ranking row. It reuses RankingModel's parsing, then replaces Point with
 * the class_point value and adds the class rank id.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;


namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスはクラスマッチのランキング情報を表現します
    /// </summary>
    public class ClassMatchRankingModel : RankingModel, IClassmatchRanking
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">JSONノード</param>
        public ClassMatchRankingModel(SimpleJSON.JSONNode node)
        : base(node)
        {
        }

        /// <summary>
        /// クラスランキングID
        /// </summary>
        /// <value></value>
        public string ClassRankId { get; private set; }

        /// <summary>
        /// JSONノード情報を解析してメンバに格納する
        /// </summary>
        /// <param name="node">JSONノード情報</param>
        protected override void Parse(JSONNode node)
        {
            // The base parse must run first, because the two assignments below overwrite what it
            // set.
            base.Parse(node);

            // Whatever the base parse stored in Point is replaced by class_point, and a missing
            // key gives 0.
            Point = ParseJSONValue<long>(node, "class_point", 0L);
            // Defaults to null, not an empty string, so callers must handle null.
            ClassRankId = ParseJSONValue<string>(node, "class_rank_id", null);
        }
    }
}
