/*
 * Parses class match status JSON into read-only values and derives display state from them. The
 * derived state covers the entry mode, the gauge ratio toward the next class, emblem completion,
 * the diamond promotion state, the capped win counts per deck type and the class category. Parse
 * runs once from the constructor. The derived properties are recomputed from the parsed fields on
 * every read. The one exception is CurrentClassCategory, which is set once at the end of Parse
 * from the name of ClassId.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;


namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスはクラスマッチステータス情報のモデルです
    /// </summary>
    public class ImmutableClassMatchStatusModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="jsonNode">ステータスJSONノード</param>
        public ImmutableClassMatchStatusModel(JSONNode jsonNode)
        {
            // All values are fixed here, because every setter is private.
            Parse(jsonNode);
        }

        /// <summary>
        /// 現在のクラスID
        /// </summary>
        public ClassMatchId ClassId { get; private set; }

        /// <summary>
        /// 現在の最高クラスID
        /// </summary>
        public ClassMatchId CurrentHighestClassId { get; private set; }

        /// <summary>
        /// 前シーズン最高クラスID
        /// </summary>
        public ClassMatchId LastHighestClassId { get; private set; }

        /// <summary>
        /// 現在のクラスの名称
        /// </summary>
        public string ClassName { get; private set; }

        /// <summary>
        /// 現在の最高クラスの名称
        /// </summary>
        public string CurrentHighestClassName { get; private set; }

        /// <summary>
        /// 前シーズン最高クラスの名称
        /// </summary>
        public string LastHighestClassName { get; private set; }

        /// <summary>
        /// 現在のクラスポイント
        /// </summary>
        public int ClassPoint { get; private set; }

        /// <summary>
        /// 現在のクラスの開始ポイント
        /// </summary>
        public int ClassFromPoint { get; private set; }

        /// <summary>
        /// 次のクラスの開始ポイント
        /// </summary>
        public int NextClassFromPoint { get; private set; }

        /// <summary>
        /// クラスのランク
        /// </summary>
        public int ClassRank { get; private set; }

        /// <summary>
        /// クラスランキングID
        /// クラスランキングのレベルを指定する場合使用するID(PL、DI)
        /// </summary>
        public string ClassRankId { get; private set; }

        /// <summary>
        /// 進級戦表示情報
        /// </summary>
        public ImmutablePromotionBattleModel PromotionBattle { get; private set; }

        /// <summary>
        /// シーズンレポート情報
        /// </summary>
        public ImmutableSeasonReportModel SeasonReport { get; private set; }

        /// <summary>
        /// 連勝数
        /// </summary>
        public int ContinuousWinCount { get; private set; }

        /// <summary>
        /// バトルダウン成功数
        /// </summary>
        public int BeatDown { get; private set; }

        /// <summary>
        /// バトルダウンの最大数エンブレムを取得ラインと
        /// </summary>
        public int MaxBeatDown { get; private set; }

        /// <summary>
        /// コンボ成功数
        /// </summary>
        public int Combo { get; private set; }

        /// <summary>
        /// コンボの最大数エンブレムを取得ラインと
        /// </summary>
        public int MaxCombo { get; private set; }

        /// <summary>
        /// 支配ボード数
        /// </summary>
        public int Control { get; private set; }

        /// <summary>
        /// 支配ボードの最大数エンブレムを取得ラインと
        /// </summary>
        public int MaxControl { get; private set; }

        /// <summary>
        /// デッキバラエティ成功数
        /// </summary>
        public int Variety { get; private set; }

        /// <summary>
        /// デッキバラエティの最大数エンブレムを取得ライン
        /// </summary>
        public int MaxVariety { get; private set; }

        /// <summary>
        /// クラスランキングID
        /// クラスランキングのレベルを指定する場合使用するID(PL、DI)
        /// </summary>
        /// <value></value>
        public string LastClassRankId { get; private set; }

        /// <summary>
        /// 進級戦が存在するかどうかを返します
        /// </summary>
        /// <value></value>
        public bool ExistsPromotionBattle { get; private set; }

        /// <summary>
        /// 現在のクラスカテゴリを返します
        /// </summary>
        /// <value></value>
        public ClassCategory CurrentClassCategory { get; private set; }

        /// <summary>
        /// 現在のクラスマッチ入場可能モードを返します
        /// </summary>
        /// <value></value>
        public ClassMatchMode CurrentClassMatchMode
        {
            get
            {
                // NORMAL is the result when neither check below applies.
                ClassMatchMode mode = ClassMatchMode.NORMAL;
                // DI_0 is checked first, so it yields RANKING even while a promotion battle is in
                // progress.
                if (this.ClassId == ClassMatchId.DI_0)
                {
                    mode = ClassMatchMode.RANKING;
                }
                else if (this.PromotionBattle != null && this.PromotionBattle.Progress != null)
                {
                    mode = ClassMatchMode.PROMOTION;
                }
                return mode;
            }
        }

        /// <summary>
        /// クラスゲージ割合を返します
        /// </summary>
        /// <value></value>
        public float NeedNextRankRatio
        {
            get
            {
                // Points below the current class's start are clamped to 0, so the ratio never goes
                // negative.
                float current = this.ClassPoint - this.ClassFromPoint;
                if (current < 0)
                {
                    current = 0;
                }
                float max = this.NextClassFromPoint - this.ClassFromPoint;

                // The ratio is not capped at 1. For example, with from 100 and next 300, 150
                // points gives 50/200 = 0.25 and 350 points gives 1.25.
                return current / max;
            }
        }

        /// <summary>
        /// 勝ち方別一度は達成したかどうかを返します
        /// </summary>
        /// <value></value>
        public bool HasAllEmblem
        {
            get
            {
                // True only when all four counts reach their maxima. Because each maximum defaults
                // to 0 when missing, absent maxima count as reached.
                return this.BeatDown >= this.MaxBeatDown && this.Combo >= this.MaxCombo && this.Control >= this.MaxControl && this.Variety >= this.MaxVariety;
            }
        }

        /// <summary>
        /// ダイヤに昇格条件を計算し返します
        /// </summary>
        /// <value></value>
        public CanPromotedToDiamondState PromotedToDiamondState
        {
            get
            {
                // Only PL_0 can be promoted: POSSIBLE with all emblems, SHORT_EMBLEM without.
                if (this.ClassId == ClassMatchId.PL_0)
                {
                    if (this.HasAllEmblem)
                    {
                        return CanPromotedToDiamondState.POSSIBLE;
                    }
                    else
                    {
                        return CanPromotedToDiamondState.SHORT_EMBLEM;
                    }
                }
                else
                {
                    // In any other class, a full emblem set gives OUT_OF_CLASS and a missing
                    // emblem gives IMPOSSIBLE.
                    if (this.HasAllEmblem)
                    {
                        return CanPromotedToDiamondState.OUT_OF_CLASS;
                    }
                    else
                    {
                        return CanPromotedToDiamondState.IMPOSSIBLE;
                    }
                }
            }
        }

        /// <summary>
        /// 現在の最高クラスを表示するかどうかを返します
        /// </summary>
        /// <value></value>
        public bool IsNeedDisplayCurrentHighestClass
        {
            get
            {
                // UNKNOWN is the parse default, so this is false when the key was missing or could
                // not be parsed.
                return this.CurrentHighestClassId != ClassMatchId.UNKNOWN;
            }
        }

        /// <summary>
        /// 現在の最高クラス名を返します
        /// </summary>
        /// <value></value>
        public string DisplayCurrentHighestClassName
        {
            get
            {
                // Returns an empty string instead of the parsed name when the id is UNKNOWN, even
                // if a name was sent.
                if (this.CurrentHighestClassId != ClassMatchId.UNKNOWN)
                {
                    return CurrentHighestClassName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 現在のシーズンでの使用デッキ種類別勝利数を返します
        /// </summary>
        /// <param name="type">使用デッキ種類</param>
        /// <value></value>
        public int GetWinCountByDeckType(DeckMaster type)
        {
            switch (type)
            {
                case DeckMaster.COMBINATION:
                    // Each count is capped at its maximum. For example, Combo 7 with MaxCombo 5
                    // returns 5.
                    return this.Combo <= this.MaxCombo ? this.Combo : this.MaxCombo;
                case DeckMaster.CONTROL:
                    return this.Control <= this.MaxControl ? this.Control : this.MaxControl;
                case DeckMaster.BEATDOWN:
                    return this.BeatDown <= this.MaxBeatDown ? this.BeatDown : this.MaxBeatDown;
                // DECK maps to the Variety counts.
                case DeckMaster.DECK:
                    return this.Variety <= this.MaxVariety ? this.Variety : this.MaxVariety;
                default:
                    // Any other deck type counts as 0 wins.
                    return 0;
            }
        }

        /// <summary>
        /// JSONノードのステータス情報を解析してメンバに格納する
        /// </summary>
        /// <param name="node">ステータスJSONノード</param>
        private void Parse(JSONNode node)
        {
            // The season report reads from the same top-level node.
            SeasonReport = new ImmutableSeasonReportModel(node);
            this.ClassId = ParseEnum<ClassMatchId>(node, "class_id", ClassMatchId.UNKNOWN);
            this.ClassName = ParseJSONValue<string>(node, "class_name", string.Empty);
            this.ClassPoint = ParseJSONValue<int>(node, "class_point", 0);
            this.ClassFromPoint = ParseJSONValue<int>(node, "class_from_point", 0);
            this.NextClassFromPoint = ParseJSONValue<int>(node, "next_class_from_point", 0);
            this.ClassRank = ParseJSONValue<int>(node, "class_rank", 0);
            this.ClassRankId = ParseJSONValue<string>(node, "class_rank_id", string.Empty);
            // PromotionBattle stays null unless the key validates, and CurrentClassMatchMode
            // relies on that null.
            if (ValidateJSONValue(node, "promotion_battle"))
            {
                this.PromotionBattle = new ImmutablePromotionBattleModel(node["promotion_battle"]);
            }

            this.ContinuousWinCount = ParseJSONValue<int>(node, "continuous_win_cnt", 0);
            this.BeatDown = ParseJSONValue<int>(node, "beat_down", 0);
            this.MaxBeatDown = ParseJSONValue<int>(node, "max_beat_down", 0);
            this.Combo = ParseJSONValue<int>(node, "combo", 0);
            this.MaxCombo = ParseJSONValue<int>(node, "max_combo", 0);
            this.Control = ParseJSONValue<int>(node, "control", 0);
            this.MaxControl = ParseJSONValue<int>(node, "max_control", 0);
            this.Variety = ParseJSONValue<int>(node, "variety", 0);
            this.MaxVariety = ParseJSONValue<int>(node, "max_variety", 0);
            // Defaults to null, unlike ClassRankId, which defaults to an empty string.
            this.LastClassRankId = ParseJSONValue<string>(node, "last_class_rank_id", null);
            this.ExistsPromotionBattle = ParseJSONValue<bool>(node, "exists_promotion_battle", false);
            this.CurrentHighestClassId = ParseEnum<ClassMatchId>(node, "curr_highest_class_id", ClassMatchId.UNKNOWN);
            this.CurrentHighestClassName = ParseJSONValue<string>(node, "curr_highest_class_name", string.Empty);
            this.LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);
            this.LastHighestClassName = ParseJSONValue<string>(node, "last_highest_class_name", string.Empty);
            // Must stay after the class_id parse, because the category is derived from ClassId.
            SetClassCategory();
        }

        /// <summary>
        /// 現在のクラスIDからカテゴリを割り出します
        /// </summary>
        private void SetClassCategory()
        {
            // Takes the first two letters of the enum name in lower case. For example, PL_0 gives
            // "pl" and maps to PLATINUM, and UNKNOWN gives "un" and falls to the default.
            switch (this.ClassId.ToString().ToLowerInvariant().Substring(0, 2))
            {
                case "br":
                    this.CurrentClassCategory = ClassCategory.BRONZE;
                    break;
                case "si":
                    this.CurrentClassCategory = ClassCategory.SILVER;
                    break;
                case "go":
                    this.CurrentClassCategory = ClassCategory.GOLD;
                    break;
                case "pl":
                    this.CurrentClassCategory = ClassCategory.PLATINUM;
                    break;
                case "di":
                    this.CurrentClassCategory = ClassCategory.DIAMOND;
                    break;
                default:
                    // Any prefix not listed above leaves the category UNKNOWN.
                    this.CurrentClassCategory = ClassCategory.UNKNOWN;
                    break;
            }
        }
    }
}
