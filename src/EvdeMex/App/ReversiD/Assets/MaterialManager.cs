/*
 * Caches Materials built from textures, loaded either from an asset bundle or from a web URL, and
 * shares each one among callers by name with a reference count. A load request either starts a
 * subclass operation that fetches the texture, or, when the name is already loaded or in flight,
 * returns a plain LoadMaterialOperation that polls the cache until the material appears.
 * Initialize must run first: it ensures a TextureManager exists and registers the finish listener
 * that moves each completed operation's material or error into the static dictionaries. Unloading
 * decrements the count and destroys the material when it reaches zero.
 */
using System.Collections.Generic;
using pumpkin.swf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// Material load and unload helper.
    /// </summary>
    public class MaterialManager : MonoBehaviour
    {
        public MaterialManager()
        {
        }

        static UnityAction<AssetAsyncOperation> m_OnLoadMatOperationFinished;


        static public void Initialize()
        {
            if (TextureManager.instance == null)
            {
                new TextureManager();
            }

            // Without this listener, finished loads never reach m_LoadedMaterials. The sharing
            // operations handed to repeat requesters would then keep finding nothing in the cache.
            AssetOperationManager.AddFinishedEventListener<LoadMaterialOperation>(OnLoadMaterialOperationFinished);
        }


        internal static Material CreateMaterial(Texture2D texture)
        {
            // Every material gets TextureManager.baseBitmapShader, with the given texture as its
            // main texture.
            return new Material(TextureManager.baseBitmapShader) { mainTexture = texture };
        }


        /// <summary>
        /// These four collections are shared state keyed by material name: names currently in
        /// flight, finished materials, live reference counts, and the last error recorded for each
        /// name.
        /// </summary>
        static internal List<string> m_DownloadingMaterials = new List<string>();
        static internal Dictionary<string, Material> m_LoadedMaterials = new Dictionary<string, Material>();
        static internal Dictionary<string, int> m_ReferencedCounts = new Dictionary<string, int>();
        static internal Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();

        /// <summary>
        /// An error recorded for the name takes precedence over any cached material. A name that is
        /// neither errored nor loaded returns null with a null error, which is how a pending load
        /// looks to the polling operations.
        /// </summary>
        public static Material GetLoadedMaterial(string materialName, out string error)
        {
            if (m_DownloadingErrors.TryGetValue(materialName, out error))
            {
                return null;
            }

            Material material = null;

            m_LoadedMaterials.TryGetValue(materialName, out material);

            return material;
        }

        /// <summary>
        /// Loads the material from an asset bundle texture.
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="assetName">Texture asset name in the bundle.</param>
        public static LoadMaterialOperation LoadMaterialAsync(string assetBundleName, string assetName)
        {
            // The cache key is the bundle name and asset name joined by an underscore. For
            // example, "tex" and "a" give "tex_a", and UnloadMaterial(bundle, asset) builds the
            // same key.
            string materialName = assetBundleName + "_" + assetName;
            LoadMaterialOperation operation = null;
            Material material;
            // A name that is already loaded or still downloading triggers no new fetch: the caller
            // shares the entry and its count rises by one. While the name is still downloading,
            // material is null, so the returned operation waits by polling the cache.
            if (m_LoadedMaterials.TryGetValue(materialName, out material)
                || m_DownloadingMaterials.Contains(materialName))
            {
                operation = new LoadMaterialOperation(materialName, material);

                m_ReferencedCounts[materialName]++;
            }
            else
            {
                // Clears a previous failure first, so pollers sharing this retry do not pick up
                // the old error.
                if (m_DownloadingErrors.ContainsKey(materialName))
                {
                    m_DownloadingErrors.Remove(materialName);
                }


                // Requests the texture as a Texture2D from the bundle. The material is built from
                // it when this operation ends.
                operation = new LoadMaterialOperationFull(
                    materialName,
                    AssetBundleManager.LoadAssetAsync(
                        assetBundleName,
                        assetName,
                        typeof(Texture2D),
                        LoadAssetType.Asset, true, false));

                m_DownloadingMaterials.Add(materialName);
                // The first requester starts the count at 1. Each later request adds one, and each
                // unforced UnloadMaterial subtracts one.
                m_ReferencedCounts[materialName] = 1;
            }

            return operation;
        }


        public static LoadMaterialOperation LoadMaterialFromWebAsync(string url)
        {
            // For web images, the URL itself serves as the cache key.
            string materialName = url;
            LoadMaterialOperation operation = null;

            Material material;
            if (m_LoadedMaterials.TryGetValue(materialName, out material)
                || m_DownloadingMaterials.Contains(materialName))
            {
                // Unlike the bundle path, no cached material is passed in here, so this operation
                // picks the material up on its first poll.
                operation = new LoadMaterialOperation(materialName);
                m_ReferencedCounts[materialName]++;
            }
            else
            {
                // Dictionary.Remove on a missing key simply returns false, so no ContainsKey check
                // is needed here.
                m_DownloadingErrors.Remove(materialName);

                operation = new LoadMaterialFromWebOperation(materialName, new WWW(url));

                m_DownloadingMaterials.Add(materialName);

                m_ReferencedCounts[materialName] = 1;
            }

            return operation;
        }


        /// <summary>
        /// Runs for every finished LoadMaterialOperation, including the sharing ones. On success
        /// the material is stored under its name, on failure the error is recorded, and in either
        /// case the name leaves the downloading list.
        /// </summary>
        static void OnLoadMaterialOperationFinished(AssetAsyncOperation operation)
        {
            LoadMaterialOperation materialOperation = operation as LoadMaterialOperation;

            string materialName = materialOperation.materialName;
            if (materialOperation.error == null)
            {
                m_LoadedMaterials[materialName] = materialOperation.loadedMaterial;
            }
            else
            {
                m_DownloadingErrors[materialName] = materialOperation.error;
            }

            if (m_DownloadingMaterials.Contains(materialName))
            {
                m_DownloadingMaterials.Remove(materialName);
            }
        }


        /// <summary>
        /// Unloads the material.
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="assetName">Texture asset name in the bundle.</param>
        public static void UnloadMaterial(string assetBundleName, string assetName)
        {
            // Bundle-based unloads are always unforced, so each call drops exactly one reference.
            string materialName = assetBundleName + "_" + assetName;

            UnloadMaterial(materialName, false);
        }


        /// <summary>
        /// Unloads the material.
        /// </summary>
        public static void UnloadMaterial(string materialName, bool forced = false)
        {
            // Names that are not loaded, including names still downloading or failed, are ignored,
            // and their counts are left unchanged.
            Material material;
            if (!m_LoadedMaterials.TryGetValue(materialName, out material))
            {
                return;
            }

            // A forced unload drops the count straight to 0. Otherwise the count is decremented
            // and clamped at zero. For example, a count of 2 becomes 1 and the material is kept; a
            // count of 1 becomes 0 and the material is destroyed.
            m_ReferencedCounts[materialName] = forced ? 0 : Mathf.Max(0, (--m_ReferencedCounts[materialName]));
            if (m_ReferencedCounts[materialName] == 0)
            {
                GameObject.Destroy(material);
                m_LoadedMaterials.Remove(materialName);
            }
        }


        public static void UnloadAllMaterials()
        {
            // The keys are copied first because UnloadMaterial removes entries from
            // m_LoadedMaterials during the loop.
            List<string> materialNames = new List<string>(m_LoadedMaterials.Keys);

            foreach (string materialName in materialNames)
            {
                UnloadMaterial(materialName, true);
            }

            // STResources starts an unload only when none is in progress; otherwise it returns the
            // running operation.
            STResources.UnloadUnusedAssets();
        }



    }

    /// <summary>
    /// Async operation of loading a material.
    /// </summary>
    public class LoadMaterialOperation : AssetAsyncOperation
    {
        /// <summary>
        /// Passing an already-loaded material lets a repeat request finish on its first check.
        /// </summary>
        public LoadMaterialOperation(string materialName, Material loadedMaterial = null)
        {
            this.materialName = materialName;
            this.loadedMaterial = loadedMaterial;
        }


        override protected bool IsDone()
        {
            return (loadedMaterial != null);
        }


        /// <summary>
        /// Each update re-reads the shared cache. An error recorded for the name lands in m_Error
        /// and leaves the material null.
        /// </summary>
        override protected void OnUpdate()
        {
            loadedMaterial = MaterialManager.GetLoadedMaterial(materialName, out m_Error);
        }


        public string materialName { get; protected set; }

        public Material loadedMaterial { get; protected set; }


        public Material GetMaterial()
        {
            return loadedMaterial;
        }
    }


    /// <summary>
    /// Performs the actual bundle fetch for the first requester of a name. The material is built
    /// once the texture request completes.
    /// </summary>
    public class LoadMaterialOperationFull : LoadMaterialOperation
    {
        public LoadMaterialOperationFull(string materialName, AssetBundleLoadAssetOperation textureRequest)
        : base(materialName, null)
    {
        m_TextureRequest = textureRequest;
    }


        /// <summary>
        /// Reports done as soon as the texture request stops waiting, whether or not it succeeded.
        /// OnUpdateEnd then decides the outcome.
        /// </summary>
        override protected bool IsDone()
        {
            return !m_TextureRequest.keepWaiting;
        }


        /// <summary>
        /// Replaces the cache poll with nothing, because this operation produces the material
        /// itself.
        /// </summary>
        override protected void OnUpdate()
        {
        }


        /// <summary>
        /// Wraps any request error into m_Error. Only when there is no error is the texture turned
        /// into a material, which the finish listener then stores.
        /// </summary>
        override protected void OnUpdateEnd()
        {
            if (m_TextureRequest.error != null)
            {
                m_Error = "MaterialTextureRequest Error: " + m_TextureRequest.error;
            }

            if (m_Error == null)
            {
                loadedMaterial = MaterialManager.CreateMaterial(m_TextureRequest.GetAsset<Texture2D>());
            }
        }


        AssetBundleLoadAssetOperation m_TextureRequest;
    }


    /// <summary>
    /// The web counterpart downloads the image with WWW and builds the material from the downloaded
    /// texture.
    /// </summary>
    public class LoadMaterialFromWebOperation : LoadMaterialOperation
    {
        public LoadMaterialFromWebOperation(string materialName, WWW www)
        : base(materialName, null)
    {
        m_WWW = www;
        }


        override protected bool IsDone()
        {
            return m_WWW.isDone;
        }


        override protected void OnUpdate()
        {
        }


        override protected void OnUpdateEnd()
        {
            // WWW reports failure as a non-empty error string, hence the IsNullOrEmpty check
            // rather than a null check.
            if (!string.IsNullOrEmpty(m_WWW.error))
            {
                m_Error  = "WWW(Web Image) Error\nurl: " + m_WWW.url + "\nerror: " + m_WWW.error;
            }

            if (m_Error == null)
            {
                loadedMaterial = MaterialManager.CreateMaterial(m_WWW.texture);
            }

            // The WWW is disposed and dropped after its texture has been read, on both success and
            // failure.
            m_WWW.Dispose();
            m_WWW = null;
        }


        WWW m_WWW;
    }
}
