using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// プレゼントボックスの情報
    /// </summary>
    public class ImmutableGiftModel : AppModel, IGift
    {
        /// <summary>
        /// プレゼントのid
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; private set; }
        /// <summary>
        /// プレゼントのタイトル
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; private set; }

        /// <summary>
        /// プレゼントの獲得日時（epoch time）
        /// </summary>
        /// <value>The receive time.</value>
        public double ReceiveTime { get; private set; }
        /// <summary>
        /// プレゼント開封日時（epoch time）
        /// </summary>
        /// <value>The open time.</value>
        public double OpenTime { get; protected set; }
        /// <summary>
        /// プレゼントの有効期限（epoch time）
        /// </summary>
        /// <value>The expire time.</value>
        public double ExpireTime { get; private set; }
        /// <summary>
        /// プレゼントの報酬情報
        /// </summary>
        /// <value>The reward.</value>
        public ImmutableRewardModel Reward { get; private set; }
        /// <summary>
        /// 新規のプレゼントかどうか
        /// </summary>
        /// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
        public bool IsNew { get; protected set; }

        public ImmutableGiftModel(JSONNode node)
        {
            Parse(node);
        }

        public bool IsOpen()
        {
            // OpenTime defaults to -1 when absent, so any present value, including 0, counts as
            // opened.
            return (OpenTime > -1);
        }

        private void Parse(JSONNode node)
        {
            this.Id = ParseJSONValue<int>(node, "gift_id");
            this.Title = ParseJSONValue<string>(node, "title");
            this.ReceiveTime = ParseJSONValue<double>(node, "receive_time");
            this.OpenTime = ParseJSONValue<double>(node, "open_time", -1);
            // ExpireTime also defaults to -1 when missing, which sorts below every real time in a
            // minimum search.
            this.ExpireTime = ParseJSONValue<double>(node, "expire_time", -1);
            // The reward is read from the gift node itself, not a nested object, with 0 as its
            // first argument.
            this.Reward = new ImmutableRewardModel(0, node);
            this.IsNew = ParseJSONValue<bool>(node, "is_new");
        }
    }
}
