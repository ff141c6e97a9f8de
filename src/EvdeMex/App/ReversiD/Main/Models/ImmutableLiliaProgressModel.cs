/*
 * Reads lilia_status, and only when "message" validates builds LiliaReward from that status and
 * the message node; otherwise LiliaReward stays null.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
    /// <summary>
    /// ログインタブランディング画像の情報
    /// </summary>
    public class ImmutableLiliaProgressModel : AppModel {
        /// <summary>
        /// ログインタブランディング画像の状態
        /// </summary>
        public string LiliaStatus { get; private set; }

        /// <summary>
        /// ログインタブランディング受け取り報酬
        /// </summary>
        public ImmutableLiliaRewardModel LiliaReward { get; private set; }

        public ImmutableLiliaProgressModel(JSONNode node) {
            Parse(node);
        }

        private void Parse(JSONNode node) {
            LiliaStatus = ParseJSONValue<string>(node, "lilia_status");

            // The status must be parsed first because the reward factory is given it.
            if (ValidateJSONValue(node, "message")) {
                LiliaReward = ImmutableLiliaRewardModel.CreateWithMessage(LiliaStatus, node["message"]);
            }
        }
    }
}
