/*
 * Builds a read-only message from a JSON node: the constructor runs Parse, which fills each
 * property from its JSON field and uses a default when a field is missing. Title is not read from
 * the JSON; it is looked up from the message type in a static map, with a fallback. HasImageLink
 * and IsInternalLinkUrl are computed from the parsed URL and button fields, so the null defaults
 * used for those fields matter to both checks.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models {
    public class ImmutableMessageModel : AppModel {
        /// <summary>
        /// Only two types have entries, and GetTitle depends on the UNKNOWN entry being present.
        /// </summary>
        private static readonly Dictionary<AppMessageType, string> TITLES;
        static ImmutableMessageModel() {
            TITLES = new Dictionary<AppMessageType, string>();
            TITLES[AppMessageType.INFO_INVITE] = "活動介紹";
            TITLES[AppMessageType.UNKNOWN] = "來自營運團隊";
        }

        public ImmutableMessageModel(SimpleJSON.JSONNode node) {
            Parse(node);
        }

        /// <summary>
        /// Returns the mapped title, or the UNKNOWN title for any other type. For example, a type
        /// other than INFO_INVITE or UNKNOWN gets the UNKNOWN title.
        /// </summary>
        public static string GetTitle(AppMessageType type) {
            if (TITLES.ContainsKey(type)) {
                return TITLES[type];
            }
            return TITLES[AppMessageType.UNKNOWN];
        }

        // メッセージ識別用
        public string MessageId { get; protected set; }

        // 受信時刻
        public double ReceivedTime { get; protected set; }

        // メッセージの種類
        public AppMessageType MessageType { get; protected set; }

        // 本文
        public string Text { get; protected set; }

        // 画像URL
        public string ImageUrl { get; protected set; }

        // アタッチされているリンクURL
        public string LinkUrl { get; protected set; }

        // 遷移ボタンの文言
        public string ButtonText { get; protected set; }

        // 独自タイトル
        public string Title { get { return GetTitle(MessageType); } }

        // 画像とリンクがあるかどうか
        public bool HasImageLink {
            // An image URL alone is enough. A link counts only when button text is also present,
            // so a link_url without button_text with no image gives false.
            get { return (ImageUrl != null || (LinkUrl != null && ButtonText != null)); }
        }

        // アプリ内リンクかどうか
        public bool IsInternalLinkUrl {
            get {
                if (!HasImageLink) {
                    return false;
                }
                if (string.IsNullOrEmpty(LinkUrl)) {
                    return false;
                }
                return LinkUrl.IndexOf("http") < 0;
            }
        }

        protected virtual void Parse(SimpleJSON.JSONNode node) {
            MessageId = ParseJSONValue(node, "message_id", string.Empty);
            ReceivedTime = ParseJSONValue(node, "time", (double)0);
            MessageType = ParseEnum(node, "type", AppMessageType.UNKNOWN);
            Text = ParseJSONValue(node, "text", string.Empty);
            // These default to null, not empty, because HasImageLink tests for null to detect a
            // missing field.
            ImageUrl = ParseJSONValue(node, "image_url", default(string));
            LinkUrl = ParseJSONValue(node, "link_url", default(string));
            // The prefix is checked only at index 0, but Replace removes every occurrence. For
            // example, "link_to:shop" becomes "shop".
            if (LinkUrl != null
                && LinkUrl.IndexOf("link_to:") == 0) {
                LinkUrl = LinkUrl.Replace("link_to:", string.Empty);
            }
            ButtonText = ParseJSONValue(node, "button_text", default(string));
        }
    }
}
