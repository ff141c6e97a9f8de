/*
 * Represents a user read from a JSON node. The parameterless constructor leaves every property at
 * its type default. The JSON constructor runs the virtual Parse, which fills scalar properties
 * with fallbacks and strips newline sequences from the user name. It builds LeaderCard and Helper
 * only when their keys validate, and leaves them null otherwise. Parse and CreateHelper are
 * virtual, so a subclass can read more keys or supply another IHelper. Because Parse is called
 * from the base constructor, an override runs before the subclass constructor body.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// ユーザーのモデル
    /// </summary>
    public class UserModel : Common.Models.AppModel, IUser
    {
        /// <summary>
        /// All properties keep their defaults: UserId is 0, the strings and references are null,
        /// and the enums hold their zero value.
        /// </summary>
        public UserModel()
        {
            // デフォルトコンストラクタ
        }

        public UserModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// ユーザーIDを取得する
        /// </summary>
        /// <value>ユーザーIDの値。</value>
        public ulong UserId { get; private set; }

        /// <summary>
        /// ユーザー名を取得する
        /// </summary>
        /// <value>ユーザー名の値。</value>
        public string Username { get; protected set; }

        /// <summary>
        /// ユーザーのコメントを取得する
        /// </summary>
        /// <value>ユーザーのコメントの値。</value>
        public string UserComment { get; protected set; }

        /// <summary>
        /// ユーザーの最終プレイ時間を取得する
        /// </summary>
        /// <value>ユーザーの最終プレイ時間の値。</value>
        public double LastPlayTime { get; private set; }

        /// <summary>
        /// ユーザーのランクを取得する
        /// </summary>
        /// <value>ユーザーのランクの値。</value>
        public int Rank { get; private set; }

        /// <summary>
        /// eleaderCardの値を取得する
        /// </summary>
        /// <value>leaderCardの値。</value>
        public ImmutableCardModel LeaderCard { get; protected set; }

        /// <summary>
        /// バトルカウントを取得する
        /// </summary>
        /// <value>ユーザーのバトル数。</value>
        public int BattleCount { get; private set; }

        /// <summary>
        /// バトルに勝利した数を取得する
        /// </summary>
        /// <value>バトルに勝利した数。</value>
        public int BattleWonCount { get; private set; }

        /// <summary>
        /// フレンド数を取得する
        /// </summary>
        /// <value>フレンド数。</value>
        public int CurrentFriend { get; protected set; }

        /// <summary>
        /// フレンドの最大値を取得する
        /// </summary>
        /// <value>フレンドの最大値。</value>
        public int MaxFriend { get; protected set; }

        /// <summary>
        /// カップのタイトルIDを取得する
        /// </summary>
        /// <value>The current cup title.</value>
        public CupTitleId CupTitleId { get; protected set; }

        /// <summary>
        /// フレンドであるかを取得する
        /// </summary>
        /// <value>フレンドであるか。</value>
        public bool IsFriend { get; protected set; }

        /// <summary>
        /// 公認であるかを取得する
        /// </summary>
        /// <value><c>true</c> if this instance is official; otherwise, <c>false</c>.</value>
        public bool IsOfficial { get; private set; }

        /// <summary>
        /// クラスコードを取得する
        /// </summary>
        /// <value>クラスコード。</value>
        public virtual ClassMatchId ClassMatchClassId { get; private set; }

        /// <summary>
        /// Unlike the other strings, the fallback here is null rather than string.Empty, so a
        /// missing "last_class_rank_id" gives null.
        /// </summary>
        public virtual string LastClassRankId { get; private set; }

        /// <summary>
        /// 最後に達成した最高クラスID
        /// </summary>
        /// <value>The last high class id.</value>
        public virtual ClassMatchId LastHighestClassId { get; private set; }

        /// <summary>
        /// Null unless Parse found a valid "helper" value; built through CreateHelper.
        /// </summary>
        public IHelper Helper { get; protected set; }

        public bool IsNew { get; protected set; }

        public bool IsAmbassador { get; private set; }

        protected virtual void Parse(JSONNode node)
        {
            // "user_id" is read as text and converted with ulong.Parse. The "0" fallback gives 0.
            // Text that is not an unsigned decimal integer makes ulong.Parse throw, and the
            // exception leaves the constructor.
            UserId = ulong.Parse(ParseJSONValue<string>(node, "user_id", "0"));
            Username = ParseJSONValue<string>(node, "user_name", string.Empty);
            // Only System.Environment.NewLine is removed: "\r\n" on Windows and "\n" elsewhere.
            // For example, on Android "ab\ncd" becomes "abcd", but "ab\rcd" is unchanged.
            Username = Username.Replace(System.Environment.NewLine, string.Empty);
            UserComment = ParseJSONValue<string>(node, "user_comment", string.Empty);
            LastPlayTime = ParseJSONValue<double>(node, "last_play_time", 0);
            Rank = ParseJSONValue<int>(node, "rank", 0);

            // LeaderCard is assigned nowhere else, so it stays null when "leader_card" is absent.
            if (ValidateJSONValue(node, "leader_card")) {
                LeaderCard = new ImmutableCardModel(node ["leader_card"]);
            }
            BattleCount = ParseJSONValue<int>(node, "battle_count", 0);
            BattleWonCount = ParseJSONValue<int>(node, "battle_won_count", 0);
            CurrentFriend = ParseJSONValue<int>(node, "curr_friend", 0);
            MaxFriend = ParseJSONValue<int>(node, "max_friend", 0);
            // Enum values fall back to UNKNOWN when the key gives no usable value; the same
            // applies to the cup title and the last highest class below.
            ClassMatchClassId = ParseEnum<ClassMatchId>(node, "class_match_class_id", ClassMatchId.UNKNOWN);
            CupTitleId = ParseEnum<CupTitleId>(node, "cup_title_id", Common.Essentials.CupTitleId.UNKNOWN);
            IsFriend = ParseJSONValue<bool>(node, "is_friend", false);
            IsOfficial = ParseJSONValue<bool>(node, "is_official", false);
            LastClassRankId = ParseJSONValue<string>(node, "last_class_rank_id", null);
            LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);

            // Helper is created through the virtual CreateHelper, so a subclass decides the
            // concrete IHelper. Without "helper" it stays null.
            if (ValidateJSONValue(node, "helper")) {
                Helper = CreateHelper(node ["helper"]);
            }

            IsNew = ParseJSONValue<bool>(node, "is_new", false);
            IsAmbassador = ParseJSONValue<bool>(node, "is_ambassador", false);
        }

        /// <summary>
        /// The base version wraps the "helper" sub-node in an ImmutableHelperModel.
        /// </summary>
        protected virtual IHelper CreateHelper(JSONNode node)
        {
            return new ImmutableHelperModel(node);
        }
    }
}
