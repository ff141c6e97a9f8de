using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// Base of a bundle's download (from the web or StreamingAssets): the bundle's name, where it
    /// comes from, and the bundle once loaded. AssetBundleManager listens for its end.
    /// </summary>
    public abstract class AssetBundleDownloadOperation : AssetAsyncOperation
    {
        protected string m_Url;

        public AssetBundleDownloadOperation(string assetBundleName)
        {
            this.assetBundleName = assetBundleName;
        }

        public string assetBundleName { get; private set; }

        public AssetBundle assetBundle { get; protected set; }

        public string sourceURL { get { return m_Url; } }
    }
}
