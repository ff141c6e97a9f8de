/*
 * Parses the previous season's class match result and the current stamina values from JSON into
 * read-only values. Each field has its own default when missing: false, empty string, 0 or
 * ClassMatchId.UNKNOWN. After the plain fields are read, a display name for the season is built
 * from the LastSeason key. If that key is too short to split, the display name falls back to "?".
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;


namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスはシーズン結果リスト情報のモデルです
    /// </summary>
    public class ImmutableClassMatchLastSeasonResultModel : AppModel
    {
        /// <summary>
        /// 前のシーズンに、クラスマッチで遊んでいない場合でもデータを作成したかどうか
        /// </summary>
        public bool IsMigration { get; private set; }

        /// <summary>
        /// 前シーズンのキー
        /// </summary>
        /// <value></value>
        public string LastSeason { get; private set; }

        /// <summary>
        /// 前シーズンの表示用キー(YYYY.MMの形)
        /// </summary>
        /// <value></value>
        public string DisplayLastSeasonName { get; private set; }

        /// <summary>
        /// 前期終了時のクラスID
        /// </summary>
        public ClassMatchId LastClassId { get; private set; }

        /// <summary>
        /// 前期終了時のクラスの名称
        /// </summary>
        public string LastClassName { get; private set; }

        /// <summary>
        /// 前期終了時のポイント
        /// </summary>
        public int LastClassPoint { get; private set; }

        /// <summary>
        /// 前期終了時のクラスで、プレイヤが保持していた順位
        /// </summary>
        public int LastClassRank { get; private set; }

        /// <summary>
        /// 現在のスタミナ
        /// </summary>
        public int CurrStamina { get; private set; }

        /// <summary>
        /// 最大スタミナ
        /// </summary>
        public int MaxStamina { get; private set; }

        /// <summary>
        /// スタミナの回復速度
        /// </summary>
        public int RecoverySpeed { get; private set; }

        /// <summary>
        /// 最初の回復までの時間
        /// </summary>
        public double FirstRecoveryTime { get; private set; }

        /// <summary>
        /// 前期終了時の最高クラスID
        /// </summary>
        public ClassMatchId LastHighestClassId { get; private set; }

        /// <summary>
        /// 前期終了時の最高クラスの名称
        /// </summary>
        public string LastHighestClassName { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="jsonNode">情報JSONノード</param>
        public ImmutableClassMatchLastSeasonResultModel(JSONNode jsonNode)
        {
            // Everything is parsed here; all setters are private.
            Parse(jsonNode);
        }

        /// <summary>
        /// JSONノードのシーズン結果情報を解析してメンバに格納する
        /// </summary>
        /// <param name="node">JSONノード</param>
        private void Parse(JSONNode node)
        {
            // Defaults to false when the key is missing.
            IsMigration = ParseJSONValue<bool>(node, "is_migration", false);
            LastSeason = ParseJSONValue<string>(node, "last_season", string.Empty);
            // ParseEnum falls back to UNKNOWN when the value is missing or cannot be parsed.
            LastClassId = ParseEnum<ClassMatchId>(node, "last_class_id", ClassMatchId.UNKNOWN);
            LastClassName = ParseJSONValue<string>(node, "last_class_name", string.Empty);
            LastClassPoint = ParseJSONValue<int>(node, "last_class_point", 0);
            LastClassRank = ParseJSONValue<int>(node, "last_class_rank", 0);
            CurrStamina = ParseJSONValue<int>(node, "curr_stamina", 0);
            MaxStamina = ParseJSONValue<int>(node, "max_stamina", 0);
            RecoverySpeed = ParseJSONValue<int>(node, "recovery_speed", 0);
            // Parsed as double, unlike the other stamina values, with 0 as the default.
            FirstRecoveryTime = ParseJSONValue<double>(node, "first_recovery_time", 0d);
            LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);
            LastHighestClassName = ParseJSONValue<string>(node, "last_highest_class_name", string.Empty);
            // This runs after LastSeason is parsed, because it splits that value.
            try
            {
                // Puts a dot after the first four characters. For example, "123456" becomes
                // "1234.56".
                DisplayLastSeasonName = LastSeason.Substring(0, 4) + "." + LastSeason.Substring(4);
            }
            catch (System.Exception)
            {
                // Any exception gives "?". That covers the empty default and keys shorter than
                // four characters, where Substring throws.
                DisplayLastSeasonName = "?";
            }
        }
    }
}
