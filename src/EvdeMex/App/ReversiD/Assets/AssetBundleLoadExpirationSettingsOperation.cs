/*
 * Loads every ExpirationSetting asset from one bundle through the base all-assets load and passes
 * them to AssetBundleManager; autoUnload is true, so GetAssets also unloads the bundle.
 */
namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// 有効期限設定読み込み
    /// </summary>
    public class AssetBundleLoadExpirationSettingsOperation : AssetBundleLoadAssetOperation
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bundleName">Bundle名</param>
        public AssetBundleLoadExpirationSettingsOperation(string bundleName) :
            base(bundleName, null, typeof(ExpirationSetting), LoadAssetType.AllAssets, true)
        {
        }

        protected override void OnUpdateEnd()
        {
            if (m_Error == null)
            {
                // Runs only when no error was recorded.
                AssetBundleManager.SetExpirationDates(GetAssets<ExpirationSetting>());
            }
        }
    }
}
