/*
 * Parses class match info JSON into read-only values: status, deck cost, entry date, board,
 * element correction, rewards, stamina, bonus list, result messages and the notification flag. The
 * time value passed to the constructor is handed to the bonus list during parsing. IsSameDate
 * later compares a given time, converted to Japanese local date, against the parsed entry date.
 * Every value is set once in the constructor, and missing keys fall back to zero, false or empty
 * defaults.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスはクラスマッチ情報のモデルです
    /// </summary>
    public class ImmutableClassMatchInfoModel : AppModel
    {
        /// <summary>
        /// クラスマッチのステータス
        /// </summary>
        public ImmutableClassMatchStatusModel Status { get; private set; }

        /// <summary>
        /// デッキコスト
        /// </summary>
        public int DeckCost { get; private set; }

        /// <summary>
        /// クラスマッチに入場できる日付
        /// </summary>
        /// <value></value>
        public string Date { get; private set; }

        /// <summary>
        /// ボードID
        /// </summary>
        public int BoardId { get; private set; }

        /// <summary>
        /// 属性有利補正
        /// </summary>
        public IElementCorrection ElementCorrection { get; private set; }

        /// <summary>
        /// ストックカードの報酬数
        /// </summary>
        public int StockReward { get; private set; }

        /// <summary>
        /// 消費スタミナ
        /// </summary>
        public int ClassMatchStamina { get; private set; }

        /// <summary>
        /// リストバフ
        /// </summary>
        public ImmutableBonusListModel ClassMatchBonus { get; private set; }

        /// <summary>
        /// 結果メッセージリスト
        /// </summary>
        public ResultMessageListModel ResultMessageList { get; private set; }

        /// <summary>
        /// クラスマッチの通知設定が有効かどうか
        /// </summary>
        public bool NotificationEnabled { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="now">Analytics内のnow()で取れた時間.double型</param>
        /// <param name="jsonNode">情報JSONノード</param>
        public ImmutableClassMatchInfoModel(double now, JSONNode jsonNode)
        {
            // Everything is parsed here; all setters are private, so later reads reflect this one
            // node.
            Parse(now, jsonNode);
        }

        /// <summary>
        /// クラスマッチ入場可能日の変更判定
        /// </summary>
        /// <param name="now">Analytics内のnow()で取れた時間.double型</param>
        /// <returns>controllerにて画面表示をする時だけ使う</returns>
        public bool IsSameDate(double now)
        {
            // The converted time is formatted as eight digits, year then month then day, and must
            // equal Date exactly. Date must therefore arrive in that same form. The empty default
            // never matches.
            DateTime jpTime = DateTimeUtils.ToJapaneaseDateTime(now);
            return jpTime.ToString("yyyyMMdd") == Date;
        }

        /// <summary>
        /// JSONノードのクラスマッチ情報を解析してメンバに格納する
        /// </summary>
        /// <param name="now">Analytics内のnow()で取れた時間.double型</param>
        /// <param name="node">クラスマッチ情報JSONノード</param>
        private void Parse(double now, JSONNode node)
        {
            // The status model reads from the same top-level node, not from a sub-node.
            Status = new ImmutableClassMatchStatusModel(node);
            DeckCost = ParseJSONValue<int>(node, "deck_cost", 0);
            // Kept as the raw string used by IsSameDate.
            Date = ParseJSONValue<string>(node, "date", string.Empty);
            BoardId = ParseJSONValue<int>(node, "board_id", 0);
            // ElementCorrection stays null when the key fails validation, so readers must check
            // for null.
            if (ValidateJSONValue(node, "element_correction"))
            {
                ElementCorrection = new ImmutableElementCorrectionModel(node["element_correction"]);
            }
            StockReward = ParseJSONValue<int>(node, "stock_reward", 0);
            ClassMatchStamina = ParseJSONValue<int>(node, "class_match_stamina", 0);
            // Unlike element_correction, this key is not validated first. The bonus list
            // constructor receives node["class_match_bonus"] even when the key is absent.
            ClassMatchBonus = new ImmutableBonusListModel(now, node["class_match_bonus"]);
            // Result messages are read from the whole node.
            ResultMessageList = new ResultMessageListModel(node);
            // A missing key leaves notifications off.
            NotificationEnabled = ParseJSONValue<bool>(node, "notification", false);
        }
    }
}
