using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets {
    /// <summary>
    /// ダウンロード処理(StreamingAssets使用版)
    /// </summary>
    public class AssetBundleDowloadFromStreamingAssetsOperation : AssetBundleDownloadOperation {

        /// <summary>
        /// リクエスト(WWW)
        /// </summary>
        private WWW m_WWW;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="assetBundleName">アセットバンドル名</param>
        /// <param name="www">WWW</param>
        public AssetBundleDowloadFromStreamingAssetsOperation(string assetBundleName, WWW www) : base(assetBundleName) {
            // The URL comes from the request itself, because the constructor receives no separate
            // address.
            m_Url = www.url;
            m_WWW = www;
        }

        /// <summary>
        /// 処理が完了しているかどうか
        /// </summary>
        protected override bool IsDone() {
            // The null check makes this return false once OnUpdateEnd has released the request.
            return m_WWW != null && m_WWW.isDone;
        }

        /// <summary>
        /// 更新処理の終了時に呼ばれる
        /// </summary>
        protected override void OnUpdateEnd() {
            // Error?
            if (string.IsNullOrEmpty(m_WWW.error) == false) {
                m_Error = string.Concat("WWW(StreamingAssets) Error\nurl: ", m_WWW.url,
                    "\nerror: ", m_WWW.error);
                // Returning here skips the Dispose below, so m_WWW stays set and progress keeps
                // reporting the request's own value.
                return;
            } else {
                var assetBundle = m_WWW.assetBundle;
                if (assetBundle == null) {
                    m_Error = "Failed to get WWW.assetBundle\nassetBundleName: " + assetBundleName;
                } else {
                    this.assetBundle = assetBundle;
                }
            }

            // The bundle reference is read before disposing, and clearing the field switches
            // progress over to base.progress.
            m_WWW.Dispose();
            m_WWW = null;
        }

        #region implemented abstract members of OperationBase
        /// <summary>
        /// 表示名を取得します
        /// </summary>
        public override string name {
            get {
                return "WWW経由で「" + assetBundleName + "」をダウンロード中";
            }
        }

        /// <summary>
        /// 進行度
        /// </summary>
        public override float progress {
            get {
                return (m_WWW == null) ? base.progress : m_WWW.progress;
            }
        }
        #endregion
    }
}
