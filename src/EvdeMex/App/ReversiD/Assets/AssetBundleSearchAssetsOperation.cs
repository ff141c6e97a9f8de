/*
 * Checks a list of asset bundles by handing out one search operation per name through
 * ParallelOperation, built with 4, and skips null names. The progress total is set to the list
 * length up front. Each skipped null is counted as completed directly, so progress can still reach
 * that total.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Assets {
    /// <summary>
    /// アセット検索処理(複数)
    /// </summary>
    public class AssetBundleSearchAssetsOperation : ParallelOperation {

        /// <summary>
        /// アセットバンドル名 リスト
        /// </summary>
        private List<string> m_AssetBundleNames;

        private bool m_AutoUnload;
        private bool m_CollectDependencies;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="assetBundleNames">AssetBundle名リスト</param>
        public AssetBundleSearchAssetsOperation(List<string> assetBundleNames, bool autoUnload = false, bool collectDependencies = true) : base(4) {
            // The list is stored, not copied, and GetNext removes entries from it, so the caller's
            // list is emptied.
            m_AssetBundleNames = assetBundleNames;
            m_AutoUnload = autoUnload;
            m_CollectDependencies = collectDependencies;
            m_ProgressTotal = m_AssetBundleNames.Count;
        }

        /// <summary>
        /// [override] 次の処理を取得
        /// </summary>
        protected override AssetAsyncOperation GetNext(out int rate) {
            rate = 1;
            AssetBundleSearchAssetOperation nextOperation = null;
            while (m_AssetBundleNames.Count > 0) {
                string nextAssetBundleName = m_AssetBundleNames[0];
                m_AssetBundleNames.RemoveAt(0);

                // Example: [a, null, b] sets the total to 3; the null adds 1 to m_Completed, and a
                // and b each get an operation.
                if (nextAssetBundleName == null) {
                    m_Completed += rate;
                    continue;
                }

                // The asset name is passed as null, and the loop stops at the first non-null
                // bundle name.
                nextOperation = AssetBundleManager.SearchAssetAsync(nextAssetBundleName, null, m_AutoUnload, m_CollectDependencies);
                break;
            }
            return nextOperation;
        }
    }
}
