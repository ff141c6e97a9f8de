using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// アセットロード処理
    /// </summary>
    public class AssetBundleLoadAssetOperation : AssetAsyncOperation
    {
        /// <summary>
        /// アセットバンドル名
        /// </summary>
        protected string m_AssetBundleName;

        /// <summary>
        /// アセット名
        /// </summary>
        protected string m_AssetName;


        /// <summary>
        /// アセットの型
        /// </summary>
        protected Type m_Type;

        /// <summary>
        /// リクエスト
        /// </summary>
        protected AssetBundleRequest m_Request;

        /// <summary>
        /// 自動アンロード?
        /// </summary>
        protected bool m_AutoUnload;

        /// <summary>
        /// ロードタイプ
        /// </summary>
        protected LoadAssetType m_LoadType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bundleName">Bundle名</param>
        /// <param name="assetName">アセット名</param>
        /// <param name="type">型</param>
        /// <param name="autoUnload">Bundleの参照が切れたら自動でアンロードするかどうか。</param>
        public AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type, LoadAssetType loadType,
            bool autoUnload)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
            m_LoadType = loadType;
            m_AutoUnload = autoUnload;
        }

        /// <summary>
        /// 処理が完了しているかどうか
        /// </summary>
        protected override bool IsDone()
        {
            return m_Request != null && m_Request.isDone;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void OnUpdate()
        {
            if (m_Request != null)
                return;

            var assetBundle = AssetBundleManager.GetLoadFinishedAssetBundle(m_AssetBundleName, out m_Error, false);
            if (assetBundle == null)
                return;

            switch (m_LoadType)
            {
                case LoadAssetType.Asset:
                    m_Request = assetBundle.LoadAssetAsync(m_AssetName, m_Type);
                    break;
                case LoadAssetType.AllAssets:
                    m_Request = assetBundle.LoadAllAssetsAsync(m_Type);
                    break;
                case LoadAssetType.AssetWithSubAssets:
                    m_Request = assetBundle.LoadAssetWithSubAssetsAsync(m_AssetName, m_Type);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// <para>ロードしたアセットを取得</para>
        /// </summary>
        /// <typeparam name="T">アセットの型</typeparam>
        public T GetAsset<T>() where T : Object
        {
            T asset = null;
            if (m_Request != null && m_Request.isDone)
            {
                asset = m_Request.asset as T;
                if (asset == null)
                {
#if ENABLE_ASSETBUNDLE_LOG
                    Debug.LogWarning("Asset not found: " + m_AssetName +
                        "\nassetBundleName: " + m_AssetBundleName);
#endif
                }
            }

            if (m_AutoUnload)
            {
                AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);
            }

            return asset;
        }

        public T[] GetAssets<T>() where T : Object
        {
            T[] assets = null;
            if (m_Request != null && m_Request.isDone)
            {
                var list = new List<T>();
                foreach (var asset in m_Request.allAssets)
                    list.Add((T)asset);

                assets = list.ToArray();
                if (assets.Length == 0)
                {
#if ENABLE_ASSETBUNDLE_LOG
                    Debug.LogWarning("Assets not found: " + m_AssetName +
                        "\nassetBundleName: " + m_AssetBundleName);
#endif
                }
            }

            if (m_AutoUnload)
            {
                AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);
            }

            return assets;
        }
    }
}
