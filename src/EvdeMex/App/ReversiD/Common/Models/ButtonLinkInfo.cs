/*
 * Reads a button's label and link keyword from JSON, both defaulting to empty strings, and maps
 * the link keyword to the screen the button opens. Only "gacha", "event" and "custom_battle_open"
 * set ToContent. Any other link, including an empty one, leaves ToContent at the Content enum's
 * default value.
 */
using UnityEngine;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Models {
    public class ButtonLinkInfo : AppModel {

        #region プロパティ

        /// <summary>
        /// ボタンに表示する名称
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// ボタンの行き先情報
        /// </summary>
        /// <value>The link.</value>
        public string Link { get; private set; }

        public Content ToContent { get; private set; }

        #endregion

        #region コンストラクタ

        public ButtonLinkInfo(JSONNode node) {
            Parse(node);
        }

        #endregion

        #region メソッド

        void Parse(JSONNode node) {
            Name = ParseJSONValue(node, "name", string.Empty);
            Link = ParseJSONValue(node, "link", string.Empty);
            switch (Link) {
            case "gacha":
                ToContent = Content.GACHA_TOP;
                break;
            case "event":
                // The keyword "event" leads to VS_CPU_TOP.
                ToContent = Content.VS_CPU_TOP;
                break;
            case "custom_battle_open":
                ToContent = Content.CUSTOM_BATTLE_BATTLE_TERM;
                break;  
            }
        }

        #endregion
    }
}
