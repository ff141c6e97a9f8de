/*
 * Keeps downloaded asset bundles as files under the temporary cache folder, each named by the hex
 * MD5 of its bundle name, with one version record per bundle. The records are read from
 * versions.json on first use and kept in memory. StoreVersion, UpdateCacheTime and RemoveVersion
 * change only that in-memory copy, and SaveAssetBundleCacheVersions writes it back. CleanCache
 * wipes everything, while CleanUnusedCache deletes only the bundles whose records have expired.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Cache
{
    /// <summary>
    /// The downloaded bundles' cache: one file a bundle in a folder of the cache path, named by
    /// the hash of the bundle's name, and the versions of those files (AssetBundleCacheVersions)
    /// kept as JSON beside them.
    /// </summary>
    public static class AssetBundleCacheManager
    {
        private const string VERSIONS_FILE = "versions.json";

        /// <summary>
        /// Null until first read through Versions; CleanCache replaces it with an empty set.
        /// </summary>
        private static AssetBundleCacheVersions mVersions;

        private static string CacheDirectory
        {
            get { return Path.Combine(Application.temporaryCachePath, "AssetBundles"); }
        }

        private static AssetBundleCacheVersions Versions
        {
            get
            {
                if (mVersions == null)
                {
                    mVersions = LoadVersions();
                }
                return mVersions;
            }
        }

        /// <summary>
        /// The 16-byte digest becomes 32 lowercase hex digits. Index 0 gives the bare hash, and
        /// index 2 gives the hash followed by "_2". The same name always maps to the same file.
        /// </summary>
        public static string GetFileName(string assetBundleName, int index)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(assetBundleName));
                var name = BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
                return (index == 0) ? name : name + "_" + index;
            }
        }

        public static string GetCacheFilePath(string hashName)
        {
            return Path.Combine(CacheDirectory, hashName);
        }

        /// <summary>
        /// True when this version was stored and its file is still there.
        /// </summary>
        public static bool IsVersionCached(string assetBundleName, string version)
        {
            // Only the index-0 file is checked, and both the record and that file must exist.
            return Versions.IsVersionCached(assetBundleName, version) && File.Exists(GetCacheFilePath(GetFileName(assetBundleName, 0)));
        }

        public static void StoreVersion(string assetBundleName, string version, int validDays)
        {
            Versions.StoreVersion(assetBundleName, version, validDays);
        }

        public static void UpdateCacheTime(string assetBundleName)
        {
            Versions.UpdateCacheTime(assetBundleName);
        }

        public static void RemoveVersion(string assetBundleName)
        {
            Versions.RemoveVersion(assetBundleName);
        }

        /// <summary>
        /// The folder is created first because a first run or CleanCache can leave none, and
        /// File.WriteAllText does not create folders.
        /// </summary>
        public static void SaveAssetBundleCacheVersions()
        {
            Directory.CreateDirectory(CacheDirectory);
            Versions.OnBeforeSerialize();
            File.WriteAllText(Path.Combine(CacheDirectory, VERSIONS_FILE), Versions.ToJsonFast());
        }

        public static void CleanCache()
        {
            if (Directory.Exists(CacheDirectory))
            {
                // The versions file is deleted along with every bundle, which is why an empty
                // record set is saved right after.
                Directory.Delete(CacheDirectory, true);
            }
            mVersions = new AssetBundleCacheVersions();
            SaveAssetBundleCacheVersions();
        }

        /// <summary>
        /// Deletes the files of expired versions, one a frame, reporting 0 to 1.
        /// </summary>
        public static IEnumerator CleanUnusedCache(Action<float> progressCallback)
        {
            // Expired records leave the in-memory set here, before any file is deleted. With 4
            // expired bundles, progress reads 0.25, 0.5, 0.75 and 1, one value per frame, then 1
            // again after saving. With none, there is no frame wait and only the final 1 is
            // reported.
            var expired = Versions.RemoveExpiredVersions();
            for (int i = 0; i < expired.Count; i++)
            {
                var path = GetCacheFilePath(GetFileName(expired[i], 0));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (progressCallback != null)
                {
                    progressCallback((float)(i + 1) / expired.Count);
                }
                yield return null;
            }
            SaveAssetBundleCacheVersions();
            if (progressCallback != null)
            {
                progressCallback(1f);
            }
        }

        private static AssetBundleCacheVersions LoadVersions()
        {
            var versions = new AssetBundleCacheVersions();
            var path = Path.Combine(CacheDirectory, VERSIONS_FILE);
            if (!File.Exists(path))
            {
                return versions;
            }
            var node = JSON.Parse(File.ReadAllText(path));
            // A null parse result gives an empty record set.
            if (node == null)
            {
                return versions;
            }
            var names = node["names"];
            var entries = node["entries"];
            // names and entries are parallel arrays paired by index. Extra items in the longer
            // array are ignored, and a repeated name keeps its last entry.
            for (int i = 0; i < names.Count && i < entries.Count; i++)
            {
                var entry = new AssetBundleCacheEntry((string)entries[i]["version"], entries[i]["validDays"].AsInt);
                entry.time = (string)entries[i]["time"];
                entry.OnAfterDeserialize();
                versions.entryMap[(string)names[i]] = entry;
            }
            return versions;
        }
    }
}
