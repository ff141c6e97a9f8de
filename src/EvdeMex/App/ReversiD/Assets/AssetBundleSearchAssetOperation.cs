using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// アセット検索処理
    /// </summary>
    public class AssetBundleSearchAssetOperation : AssetAsyncOperation
    {
        /// <summary>
        /// アセットバンドル名
        /// </summary>
        private string m_AssetBundleName;

        /// <summary>
        /// アセット名
        /// </summary>
        private string m_AssetName;

        /// <summary>
        /// アセットバンドル
        /// </summary>
        private AssetBundle m_AssetBundle;

        private bool m_AutoUnload;

        /// <summary>
        /// 見つかったかどうか
        /// </summary>
        public bool success { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bundleName">Bundle名</param>
        /// <param name="assetName">アセット名</param>
        public AssetBundleSearchAssetOperation(string bundleName, string assetName, bool autoUnload)
        {
            // Same pattern as the other fields: the constructor only stores its arguments, and all
            // lookups wait until OnUpdate.
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_AutoUnload = autoUnload;
        }

        /// <summary>
        /// 処理が完了しているかどうか
        /// </summary>
        protected override bool IsDone()
        {
            // Done once a loaded bundle is returned; an error ends the operation through
            // AssetAsyncOperation.Update.
            return m_AssetBundle != null;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void OnUpdate()
        {
            // Polled every update; the final argument is passed as false.
            m_AssetBundle = AssetBundleManager.GetLoadFinishedAssetBundle(m_AssetBundleName, out m_Error, false);
        }

        /// <summary>
        /// 更新処理の終了時に呼ばれる
        /// </summary>
        protected override void OnUpdateEnd()
        {
            if (m_AssetBundle == null)
                return;

            // A null or empty asset name means only the bundle's presence is checked, so success
            // is true.
            success = string.IsNullOrEmpty(m_AssetName) || m_AssetBundle.Contains(m_AssetName);

            if (m_AutoUnload)
            {
                // Releases the reference right after the check, when autoUnload is on.
                AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);
            }
        }
    }
}
