/*
 * Holds one black-and-white match snapshot decoded from a single JSON node: both teams' names,
 * deck types, main rewards, friend lists and counts, leaders and win counts, plus the day, today's
 * win count, the win counts needed for result rewards and the result messages. The constructor
 * calls Parse once, and afterwards every property is read-only from outside except
 * ResultMessageList, which ClearResultMessageList can drop. Missing scalar keys fall back to empty
 * strings, zero or DeckMaster.UNKNOWN, while missing reward and leader objects leave those
 * properties null. WinTeam is computed on each read from the two win counts and is not stored: 4
 * to 2 gives WHITE, and a tie such as 3 to 3 gives BLACK.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// アプリケーション基幹
    /// 白黒対戦IFのモデル
    /// </summary>
    public class BWMatchInfoModel : AppModel
    {
        // コンストラクタ
        public BWMatchInfoModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// バトルエリアのモデル情報を取得する
        /// </summary>
        public BWMatchAreaModel BattleArea { get; private set; }

        /// <summary>
        /// 白チームのチーム名管理情報を取得する
        /// </summary>
        public string WhiteTeamName { get; private set; }

        /// <summary>
        /// 黒チームのチーム名管理情報を取得する
        /// </summary>
        public string BlackTeamName { get; private set; }

        /// <summary>
        /// 白チームリーダーのデッキタイプを取得する
        /// </summary>
        public DeckMaster WhiteDeckType { get; private set; }

        /// <summary>
        /// 黒チームリーダーのデッキタイプを取得する
        /// </summary>
        public DeckMaster BlackDeckType { get; private set; }

        /// <summary>
        /// 白チームのメインリワードを取得する
        /// </summary>
        public ImmutableRewardModel WhiteMainReward { get; private set; }

        /// <summary>
        /// 黒チームのメインリワードを取得する
        /// </summary>
        public ImmutableRewardModel BlackMainReward { get; private set; }

        /// <summary>
        /// 白チームのフレンドIDリストを取得する
        /// </summary>
        public FriendListModel WhiteFriendList { get; private set; }

        /// <summary>
        /// 白チームのフレンド数を取得する
        /// </summary>
        public int WhiteFriendCount { get; private set; }

        /// <summary>
        /// 黒チームのフレンドIDリストを取得する
        /// </summary>
        public FriendListModel BlackFriendList { get; private set; }

        /// <summary>
        /// 黒チームのフレンド数を取得する
        /// </summary>
        public int BlackFriendCount { get; private set; }

        /// <summary>
        /// どの日目かを取得する
        /// </summary>
        public int Day { get; private set; }

        /// <summary>
        /// 勝利チームを取得する
        /// </summary>
        public BWMatchTeam WinTeam { get { return WhiteWinCount > BlackWinCount ? BWMatchTeam.WHITE : BWMatchTeam.BLACK; } }

        /// <summary>
        /// 白の勝場数を取得する
        /// </summary>
        public int WhiteWinCount { get; private set; }

        /// <summary>
        /// 黒の勝場数を取得する
        /// </summary>
        public int BlackWinCount { get; private set; }

        /// <summary>
        /// 白チームのリーダーを取得する
        /// </summary>
        public IUser WhiteLeader { get; private set; }

        /// <summary>
        /// 黒チームのリーダーを取得する
        /// </summary>
        public IUser BlackLeader { get; private set; }

        /// <summary>
        /// 今日の勝利回数を取得する
        /// </summary>
        public int TodayWinCount { get; private set; }

        /// <summary>
        /// リザルト報酬に必要な回数のリストを取得する
        /// </summary>
        public System.Collections.Generic.List<int> ResultRewardNeedWinCounts { get; private set; }

        /// <summary>
        /// リザルトメッセージリストを取得する
        /// </summary>
        public ResultMessageListModel ResultMessageList { get; private set; }

        /// <summary>
        /// リザルトメッセージリストをクリアする
        /// </summary>
        public void ClearResultMessageList()
        {
            // After this call ResultMessageList is null, so readers must check for null; Parse
            // always assigns a new object, so the property is non-null until it is cleared here.
            ResultMessageList = null;
        }

        // パース
        private void Parse(JSONNode node)
        {
            // The as cast yields null when BattleAreaModel.Create returns null or a model that is
            // not a BWMatchAreaModel, so BattleArea can be null without an exception being thrown.
            BattleArea = BattleAreaModel.Create(node) as BWMatchAreaModel;
            WhiteTeamName = ParseJSONValue<string>(node, "w_team_name", string.Empty);
            BlackTeamName = ParseJSONValue<string>(node, "b_team_name", string.Empty);
            WhiteDeckType = ParseEnum<DeckMaster>(node, "w_deck_type", DeckMaster.UNKNOWN);
            BlackDeckType = ParseEnum<DeckMaster>(node, "b_deck_type", DeckMaster.UNKNOWN);
            // Rewards are built only when their key validates; otherwise the property keeps its
            // default null, unlike the scalar fields, which receive explicit defaults.
            if (ValidateJSONValue(node, "w_main_reward") == true)
            {
                WhiteMainReward = new ImmutableRewardModel(node["w_main_reward"]);
            }
            if (ValidateJSONValue(node, "b_main_reward") == true)
            {
                BlackMainReward = new ImmutableRewardModel(node["b_main_reward"]);
            }
            // Both friend lists receive the whole node plus a key prefix; the friend counts are
            // read from their own keys and are not derived from the lists.
            WhiteFriendList = new FriendListModel(node, "w_friend");
            WhiteFriendCount = ParseJSONValue<int>(node, "w_friend_cnt", 0);
            BlackFriendList = new FriendListModel(node, "b_friend");
            BlackFriendCount = ParseJSONValue<int>(node, "b_friend_cnt", 0);
            Day = ParseJSONValue<int>(node, "day", 0);
            WhiteWinCount = ParseJSONValue<int>(node, "w_win_cnt", 0);
            BlackWinCount = ParseJSONValue<int>(node, "b_win_cnt", 0);
            // Leaders follow the same rule as the rewards: an absent or invalid key leaves the
            // property null.
            if (ValidateJSONValue(node, "w_leader") == true)
            {
                WhiteLeader = new UserModel(node["w_leader"]);
            }
            if (ValidateJSONValue(node, "b_leader") == true)
            {
                BlackLeader = new UserModel(node["b_leader"]);
            }
            TodayWinCount = ParseJSONValue<int>(node, "today_win_cnt", 0);
            // The list is created before the key check, so it is empty rather than null when
            // result_reward_need_win_cnt is missing; values keep the array's order.
            ResultRewardNeedWinCounts = new System.Collections.Generic.List<int>();
            if (ValidateJSONValue(node, "result_reward_need_win_cnt") == true)
            {
                var ary = node["result_reward_need_win_cnt"].AsArray;
                for (int i = 0, iMax = ary.Count; i < iMax; ++i)
                {
                    ResultRewardNeedWinCounts.Add(ary[i].AsInt);
                }
            }
            // ResultMessageListModel is handed the whole node rather than a sub-key.
            ResultMessageList = new ResultMessageListModel(node);
        }
    }
}
