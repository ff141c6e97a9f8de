/*
 * Extends the shared ranking entry with the player's team and win count for a black-and-white
 * match.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 白黒対戦IFランキングのモデル
    /// </summary>
    public class BWMatchRankingModel : RankingModel, IBWMatchRanking
    {
        // コンストラクタ
        public BWMatchRankingModel(JSONNode node)
            : base(node)
        {
        }

        /// <summary>
        /// 所属チームを取得する
        /// </summary>
        public BWMatchTeam Team { get; protected set; }

        /// <summary>
        /// 勝利回数を取得する
        /// </summary>
        public int WinCnt { get; protected set; }

        // パース
        protected override void Parse(JSONNode node)
        {
            // The inherited parsing runs first on the same node; the team then falls back to
            // BWMatchTeam.UNKNOWN and win_cnt to 0 when the keys are absent.
            base.Parse(node);
            Team = ParseEnum<BWMatchTeam>(node, "team", BWMatchTeam.UNKNOWN);
            WinCnt = ParseJSONValue<int>(node, "win_cnt", 0);
        }
    }
}
