/*
 * Holds the login session data returned by the server, such as the session token and expiry, user
 * id, salt and live server, together with the UUID and salt kept in PlayerPrefs. The parameterless
 * constructor only reads those two stored values. The JSON constructor reads them, lets ParseJSON
 * overwrite them from the response, and then writes them back unless the app runs in
 * WITHOUT_ACCOUNT mode. The copy constructor copies every value from another session except the
 * live server, which it takes from its argument.
 */
using UnityEngine;

using Newtonsoft.Json;

using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Common.Models {
    public class ImmutableSessionModel : AppModel {
        #region 定数

        /// <summary>
        /// ローカルに保持するユーザーIDのキー
        /// </summary>
        public const string UUID_KEY = "UUID";

        /// <summary>
        /// 外部ID認証用ソルトのキー
        /// </summary>
        public const string SALT_KEY = "Salt";

        /// <summary>
        /// プレイヤーキーで使用される初期値
        /// </summary>
        public const string DEFAULT_PLAYER_PREF_VALUE = "";

        #endregion

        #region プロパティ

        /// <summary>
        /// ユーザー識別用のUUID
        /// </summary>	
        public string UUID { get; protected set; }

        /// <summary>
        /// ユーザーのセッション
        /// </summary>	
        public string Session { get; protected set; }

        /// <summary>
        /// セッション有効期限
        /// </summary>
        public long SessionExpire {get; protected set; }

        /// <summary>
        /// ユーザーID
        /// </summary>	
        public ulong UserId { get; protected set; }

        /// <summary>
        /// 登録時間
        /// </summary>	
        public long RegistTime {get; protected set; }

        /// <summary>
        /// 新規アカウントかどうか
        /// </summary>
        public bool IsNewMember {get; protected set; }

        /// <summary>
        /// 新情報登録用ソルト、以前の情報取得用含む
        /// </summary>	
        public string Salt { get; protected set; }

        /// <summary>
        /// ライブサーバーURL
        /// </summary>
        public string LiveServer { get; protected set; }

        /// <summary>
        /// 課金サーバーに課金をするために必要な、パスフレーズ
        /// </summary>
        public string SakashoPassphrase { get; protected set; }

        /// <summary>
        /// 残り回数
        /// </summary>
        public int RemainTimes { get; protected set; }

        /// <summary>
        /// リセットタイム
        /// </summary>
        public double ResetTime { get; protected set; }

        /// <summary>
        /// ログイン時の運営Push通知設定
        /// </summary>
        public bool OperatingPushEnabledAtLogin { get; protected set; }

        #endregion

        #region 制御プロパティ

        /// <summary>
        /// 有効なUUIDを持っていたらtrue
        /// </summary>
        [JsonIgnore]
        public bool HaveValidUUID {
            get {
                // UUID comes from PlayerPrefs with string.Empty as the default, so a device with
                // no saved UUID reports false. Only the empty string counts as invalid.
                return UUID != string.Empty;
            }
        }

        #endregion
        #region コンストラクタ

        /// <summary>
        /// ローカルに保存されているUUIDを使用するコンストラクタ
        /// </summary>
        public ImmutableSessionModel() {
            // ユーザーIDはローカルから取得
            UUID = PlayerPrefs.GetString(UUID_KEY, string.Empty);
            // Salt uses the same empty-string default as UUID when nothing is stored.
            Salt = PlayerPrefs.GetString(SALT_KEY, string.Empty);
        }

        /// <summary>
        /// ローカルに保存されているUUIDを使用するコンストラクタ
        /// </summary>
        public ImmutableSessionModel(JSONNode node) {
            // ユーザーIDはローカルから取得
            UUID = PlayerPrefs.GetString(UUID_KEY, string.Empty);
            Salt = PlayerPrefs.GetString(SALT_KEY, string.Empty);

            // Runs after the PlayerPrefs reads, so the stored UUID is the fallback when the
            // response has no uuid key.
            ParseJSON(node);

            // Writes the parsed UUID and salt back so that later sessions read them from
            // PlayerPrefs; PlayerPrefs.Save writes them to storage.
            if (ApplicationSettings.AppMode != AppMode.WITHOUT_ACCOUNT) {
                PlayerPrefs.SetString(UUID_KEY, UUID);
                PlayerPrefs.SetString(SALT_KEY, Salt);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// クライアント側で作られたライブモデルをコピーしてできるコンストラクタ
        /// </summary>
        /// <param name="other">別のセッションデータ</param>
        /// <param name="liveServer">変更したいサーバーを指定する</param>
        public ImmutableSessionModel(ImmutableSessionModel other, string liveServer) {
            this.UUID = other.UUID;
            this.Session = other.Session;
            this.SessionExpire = other.SessionExpire;
            this.UserId = other.UserId;
            this.RegistTime = other.RegistTime;
            this.IsNewMember = other.IsNewMember;
            this.Salt = other.Salt;
            this.SakashoPassphrase = other.SakashoPassphrase;
            // Only the live server comes from the argument; every other value is copied from
            // other.
            this.LiveServer = liveServer;
            this.RemainTimes = other.RemainTimes;
            this.ResetTime = other.ResetTime;
            this.OperatingPushEnabledAtLogin = other.OperatingPushEnabledAtLogin;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// The third argument of each ParseJSONValue call is its fallback. The uuid key falls back
        /// to the UUID already read from PlayerPrefs, while salt falls back to null rather than to
        /// the stored salt. Other strings fall back to null, numbers to 0 and flags to false.
        /// </summary>
        protected void ParseJSON(JSONNode node) {
            UUID = ParseJSONValue(node, "uuid", UUID);
            Session = ParseJSONValue(node, "session", (string)null);
            SessionExpire = ParseJSONValue(node, "session_expire", 0L);
            UserId = ParseJSONValue(node, "user_id", 0UL);
            RegistTime = ParseJSONValue(node, "regist_time", 0L);
            IsNewMember = ParseJSONValue(node, "is_new_member", false);
            Salt = ParseJSONValue(node, "salt", (string)null);
            LiveServer = ParseJSONValue(node, "live_server", (string)null);
            SakashoPassphrase = ParseJSONValue(node, "sakasho_passphrase", (string)null);
            // Falls back to -1 rather than 0, so a missing remain_times stays distinct from zero
            // remaining.
            RemainTimes = ParseJSONValue(node, "remain_times", -1);
            ResetTime = ParseJSONValue(node, "reset_time", 0d);
            OperatingPushEnabledAtLogin = ParseJSONValue(node, "operating_push", false);
        }
        #endregion
    }
}
