using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// フレンドモデル
    /// ユーザー情報＋フレンド編集番号＋登録日時
    /// </summary>
    public class FriendModel : UserModel, IFriend
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FriendModel()
        {
        }

        /// <summary>
        /// json配列からフレンドモデルへ変換
        /// </summary>
        /// <param name="node">Node.</param>
        public FriendModel(JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// フレンド申請番号
        /// </summary>
        public string FriendRequestNo { get; private set; }

        /// <summary>
        /// 登録日時（Unixタイムスタンプ）
        /// </summary>
        public double RegisterTime { get; private set; }

        /// <summary>
        /// フレンドな状態に変更
        /// </summary>
        /// <param name="isFriend"></param>
        public void ChangeIsFriend(bool isFriend)
        {
            IsFriend = isFriend;
        }

        /// <summary>
        /// パースメソッド
        /// </summary>
        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            FriendRequestNo = ParseJSONValue<string>(node, "friend_request_no");
            // Read as long and widened to double, so fractional seconds are dropped.
            RegisterTime = ParseJSONValue<long>(node, "regist_time");
        }
    }
}
