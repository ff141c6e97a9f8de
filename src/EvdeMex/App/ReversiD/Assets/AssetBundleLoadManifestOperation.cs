/*
 * Loads an AssetBundleManifest in two stages. The constructor sends a no-cache request for a
 * "manifesthash" file under the base URL. When that request completes, its text is used as the
 * hash for loading the manifest bundle, and the request is dropped. From then on OnUpdate falls
 * through to the base asset load, which waits for the bundle and loads the "AssetBundleManifest"
 * asset. On success the manifest is registered and every bundle name with variant is added to the
 * variant map.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// マニフェスト読み込み
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
    {
        /// <summary>
        /// ベースURL
        /// </summary>
        private string m_BaseURL;

        private UnityWebRequest m_HashRequest;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="manifestName">マニフェスト名</param>
        public AssetBundleLoadManifestOperation(string manifestName, string baseURL, string manifestVersion) :
            base(manifestName, "AssetBundleManifest", typeof(AssetBundleManifest), LoadAssetType.Asset, true)
        {

            m_BaseURL = baseURL;
            Debug.Log(m_BaseURL + "|" + manifestName);

            // Example: base "b/" with version "7" gives "b/manifesthash?v=7". The base URL is
            // joined directly, so it must end with its own separator.
            string hashUrl = m_BaseURL + "manifesthash" +
                (string.IsNullOrEmpty(manifestVersion) ? String.Empty : "?v=" + manifestVersion);

            m_HashRequest = UnityWebRequest.Get(hashUrl);
            // Keeps the hash from being served out of an HTTP cache.
            m_HashRequest.SetRequestHeader("Cache-Control", "no-cache");
            m_HashRequest.SendWebRequest();
        }

        protected override void OnUpdate()
        {
            // Null once the hash stage is over, so the base class load takes over.
            if (m_HashRequest == null)
            {
                base.OnUpdate();
                return;
            }

            if (m_HashRequest.isDone)
            {
                if (m_HashRequest.isNetworkError || m_HashRequest.isHttpError)
                {
                    m_Error = "Failed to get manifesthash.\nurl:" + m_HashRequest.url +
                        "\nresponse:" + m_HashRequest.responseCode + "\nerror:" + m_HashRequest.error;
                }
                else
                {
                    string hashValue = m_HashRequest.downloadHandler.text;
                    // The hash text is used as it arrives, without trimming.
                    AssetBundleManager.LoadAssetBundleWithoutManifest(m_AssetBundleName, m_BaseURL, hashValue);
                }
                m_HashRequest.Dispose();
                m_HashRequest = null;
            }
        }

        protected override void OnUpdateEnd()
        {
            if (m_Error == null)
            {
                // With autoUnload true, GetAsset also unloads the manifest bundle once the
                // manifest object is taken.
                var assetBundleManifest = GetAsset<AssetBundleManifest>();
                AssetBundleManager.SetAssetBundleManifest(m_AssetBundleName, assetBundleManifest);

                // ファイル名のバリエーションを補正
                string[] allAssetBundleNames = assetBundleManifest.GetAllAssetBundlesWithVariant();
                foreach (var item in allAssetBundleNames)
                {
                    AssetBundleManager.UpdateVariantMap(item);
                }
            }
            else
            {
                // Releases a hash request that was still pending when the operation ended with an
                // error.
                if (m_HashRequest != null)
                {
                    m_HashRequest.Dispose();
                    m_HashRequest = null;
                }
            }
        }
    }
}
