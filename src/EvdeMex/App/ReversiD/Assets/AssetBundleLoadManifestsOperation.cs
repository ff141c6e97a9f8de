/*
 * Loads several manifests through ParallelOperation, built with 1. GetNext hands out one manifest
 * load per name, pairing each name with the base URL at the same position, and all of them share
 * one version string. After base end processing, if no error was recorded, each name in the
 * original list is added to the manifest map in its original order.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Assets {
    /// <summary>
    /// マニフェスト読み込み(複数)
    /// </summary>
    public class AssetBundleLoadManifestsOperation : ParallelOperation {

        /// <summary>
        /// マニフェスト名リスト
        /// </summary>
        private List<string> m_ManifestNames;

        /// <summary>
        /// ロード中のマニフェスト名リスト
        /// </summary>
        private List<string> m_ManifestNamesForLoad;

        private List<string> m_BaseURLsForLoad;

        private string m_ManifestVersion;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="manifestNames">マニフェスト名リスト</param>
        public AssetBundleLoadManifestsOperation(List<string> manifestNames, List<string> baseURLs, string manifestVersion)
            : base(1) {
            m_ManifestNames = manifestNames;
            // Working copies are emptied by GetNext, so the caller's lists stay intact and
            // m_ManifestNames keeps the full list for OnUpdateEnd.
            m_ManifestNamesForLoad = new List<string>(m_ManifestNames);
            m_BaseURLsForLoad = new List<string>(baseURLs);
            m_ManifestVersion = manifestVersion;
        }

        /// <summary>
        /// [override] 次の処理を取得
        /// </summary>
        protected override AssetAsyncOperation GetNext(out int rate) {
            // Each manifest counts as one unit.
            rate = 1;
            AssetBundleLoadManifestOperation nextOperation = null;
            if (m_ManifestNamesForLoad.Count > 0) {
                string nextManifestName = m_ManifestNamesForLoad[0];
                m_ManifestNamesForLoad.RemoveAt(0);
                // baseURLs needs at least as many entries as manifestNames, or this index fails.
                string nextBaseURL = m_BaseURLsForLoad[0];
                m_BaseURLsForLoad.RemoveAt(0);
                nextOperation = new AssetBundleLoadManifestOperation(nextManifestName, nextBaseURL, m_ManifestVersion);
            }
            // Null once every name has been handed out.
            return nextOperation;
        }

        protected override void OnUpdateEnd() {
            // Base end processing runs before the error check below.
            base.OnUpdateEnd();

            if (m_Error == null) {
                // ファイル名のバリエーションを補正
                for (int i = 0; i < m_ManifestNames.Count; i++) {
                    AssetBundleManager.UpdateManifestMap(m_ManifestNames[i]);
                }
            }
        }
    }
}
