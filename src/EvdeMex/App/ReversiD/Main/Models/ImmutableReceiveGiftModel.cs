using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// プレゼント受け取りの結果情報
    /// </summary>
    public class ImmutableReceiveGiftModel : AppModel
    {
        /// <summary>
        /// 受け取った報酬
        /// </summary>
        /// <value>The dist rewards.</value>
        public ImmutableDistRewardsModel DistRewards { get; private set; }
        /// <summary>
        /// 表示タイトル
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; private set; }
        /// <summary>
        /// 表示メッセージ
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }
        /// <summary>
        /// 処理不可なときのエラーメッセージ
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; private set; }
        /// <summary>
        /// 対象のプレゼント情報
        /// </summary>
        /// <value>The target gift.</value>
        public IGift TargetGift { get; private set; }

        public ImmutableReceiveGiftModel(JSONNode node, IGift gift)
        {
            // The gift is stored before parsing so the result stays tied to the gift that was
            // claimed even if parsing yields empty fields.
            this.TargetGift = gift;
            Parse(node);
        }

        private void Parse(JSONNode node)
        {
            // Rewards are read from the top-level response node, alongside title and messages.
            this.DistRewards = new ImmutableDistRewardsModel(node);
            this.Title = ParseJSONValue<string>(node, "title");
            this.Message = ParseJSONValue<string>(node, "message");
            // A non-empty ErrorMessage signals the claim could not be processed; the other fields
            // may then be empty.
            this.ErrorMessage = ParseJSONValue<string>(node, "error_message");
        }
    }
}
