/*
 * Holds the outcome of one finished black-and-white match: its id and name, its position among all
 * matches, each team's win count, the player's own win count and the result messages. All values
 * are read once from a single JSON node in the constructor. IsWinBlack is derived on each read and
 * is true only when black has strictly more wins, so a tie such as 5 to 5 reports false.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System.Collections.Generic;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 白黒対戦IFリザルトのモデル
    /// </summary>
    public class ImmutableBWMatchResultModel : AppModel
    {
        // コンストラクタ
        public ImmutableBWMatchResultModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// BWマッチIDを取得する
        /// </summary>
        public string BWMatchID { get; private set; }

        /// <summary>
        /// BWマッチ名を取得する
        /// </summary>
        public string BWMatchName { get; private set; }

        /// <summary>
        /// 白黒対戦IF全体のなかの何番目かを取得する
        /// </summary>
        public int Num { get; private set; }

        /// <summary>
        /// 白チームの勝利数を取得する
        /// </summary>
        public int WhiteWinCount { get; private set; }

        /// <summary>
        /// 黒チームの勝利数を取得する
        /// </summary>
        public int BlackWinCount { get; private set; }

        /// <summary>
        /// 黒が勝ったか取得する
        /// </summary>
        public bool IsWinBlack { get { return BlackWinCount > WhiteWinCount; } }

        /// <summary>
        /// プレイヤーの勝利数を取得する
        /// </summary>
        public int PlayerWinCount { get; private set; }

        /// <summary>
        /// リザルトメッセージのリストを取得する
        /// </summary>
        public List<ResultMessageModel> MessageList { get; private set; }

        // パース
        private void Parse(JSONNode node)
        {
            // Missing string keys fall back to empty strings, and missing counts to 0.
            BWMatchID = ParseJSONValue<string>(node, "bwmatch_id", string.Empty);
            BWMatchName = ParseJSONValue<string>(node, "bwmatch_name", string.Empty);
            Num = ParseJSONValue<int>(node, "num", 0);
            WhiteWinCount = ParseJSONValue<int>(node, "w_win_cnt", 0);
            BlackWinCount = ParseJSONValue<int>(node, "b_win_cnt", 0);
            // win_cnt is the player's own count, kept separate from the team counts in w_win_cnt
            // and b_win_cnt.
            PlayerWinCount = ParseJSONValue<int>(node, "win_cnt", 0);
            // MessageList is always a new list, filled in the order of the message array.
            MessageList = new List<ResultMessageModel>();
            foreach (JSONNode n in node["message"].AsArray)
            {
                MessageList.Add(new ResultMessageModel(n));
            }
        }
    }
}
