using UnityEngine;
using System;

namespace EvdeMex.App.ReversiD.Assets {
    public class AssetBundleLoadEmbedSettingsOperation : AssetAsyncOperation {

        /// <summary>
        /// 埋め込みファイル情報
        /// </summary>
        [Serializable]
        public class EmbedSettings {
            /// <summary>
            /// ファイル名
            /// </summary>
            public string[] AssetBundleNames = new string[0];
        }

        /// <summary>
        /// リクエスト(WWW)
        /// </summary>
        private WWW m_WWW;

        /// <summary>
        /// The request starts here, with the path passed to WWW unchanged.
        /// </summary>
        public AssetBundleLoadEmbedSettingsOperation(string embedSettingsPath) {
            m_WWW = new WWW(embedSettingsPath);
        }

        /// <summary>
        /// 処理が完了しているかどうか
        /// </summary>
        protected override bool IsDone() {
            return m_WWW.isDone;
        }

        protected override void OnUpdateEnd() {
            if (string.IsNullOrEmpty(m_WWW.error)) {
                // 設定を読み込み
                var embedSettings = JsonUtility.FromJson<EmbedSettings>(m_WWW.text);

                // 設定に書かれた埋め込みファイルの組み込み処理
                for (int i = 0; i < embedSettings.AssetBundleNames.Length; i++) {
                    // Each name is first marked as embedded and only then added to the variant
                    // map, one name at a time.
                    AssetBundleManager.SetEmbedAssetBundle(embedSettings.AssetBundleNames[i]);

                    // ファイル名のバリエーションを補正
                    AssetBundleManager.UpdateVariantMap(embedSettings.AssetBundleNames[i]);
                }
            } else {
                m_Error = string.Concat("WWW(Embed Settings) Error\nurl: ", m_WWW.url,
                    "\nerror: ", m_WWW.error);
            }

            // The request is released on both the success and the error path.
            m_WWW.Dispose();
            m_WWW = null;
        }
    }
}
