/*
 * Streams an asset bundle download into a side file and turns it into the cached copy only when
 * Commit is called. The caller calls Prepare before the request starts and lets Unity feed each
 * chunk to ReceiveData. On success the caller calls Commit, on failure CleanUpOnError, and
 * LoadAssetBundle then reads the committed file. Every step catches its own exception, returns
 * false and keeps the message in Error instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace EvdeMex.App.ReversiD.Cache
{
    /// <summary>
    /// Writes a bundle's download straight to a file beside the cache (through the preallocated
    /// buffer), and on Commit moves it into the cache and records its version; a failed or
    /// aborted download leaves the cache as it was.
    /// </summary>
    public class DownloadHandlerPreallocatedBuffer : DownloadHandlerScript
    {
        private readonly string mAssetBundleName;
        private readonly string mVersion;
        private readonly int mValidDays;
        private readonly bool mForceDownload;
        private FileStream mStream;

        /// <summary>
        /// buffer goes to DownloadHandlerScript, which reuses it for incoming chunks instead of
        /// allocating a new array each time.
        /// </summary>
        public DownloadHandlerPreallocatedBuffer(byte[] buffer, string assetBundleName, string version, int validDays, bool forceDownload)
            : base(buffer)
        {
            mAssetBundleName = assetBundleName;
            mVersion = version;
            mValidDays = validDays;
            mForceDownload = forceDownload;
        }

        public string Error { get; private set; }

        private string CacheFilePath
        {
            get { return AssetBundleCacheManager.GetCacheFilePath(AssetBundleCacheManager.GetFileName(mAssetBundleName, 0)); }
        }

        /// <summary>
        /// Same folder and name as the cached file plus ".download", so a partial download never
        /// overwrites the cached bundle.
        /// </summary>
        private string DownloadFilePath
        {
            get { return CacheFilePath + ".download"; }
        }

        /// <summary>
        /// Opens the download's file; a forced download first forgets the cached version.
        /// </summary>
        public bool Prepare()
        {
            try
            {
                if (mForceDownload)
                {
                    // The record is dropped in memory only, so IsVersionCached reports false for
                    // this bundle until Commit stores the new version.
                    AssetBundleCacheManager.RemoveVersion(mAssetBundleName);
                }
                // The AssetBundles folder may not exist yet on a first download or after
                // CleanCache.
                Directory.CreateDirectory(Path.GetDirectoryName(DownloadFilePath));
                mStream = File.Create(DownloadFilePath);
                return true;
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returning false tells Unity to stop the download. That happens when Prepare was not
        /// called or failed, and when a write throws.
        /// </summary>
        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            if (mStream == null)
            {
                return false;
            }
            try
            {
                mStream.Write(data, 0, dataLength);
                return true;
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The download becomes the cached file of its bundle, with its version saved.
        /// </summary>
        public bool Commit()
        {
            try
            {
                // The stream is closed first so the side file can be copied and deleted.
                CloseStream();
                // Copy with overwrite, then delete, replaces any earlier cached file. The version
                // is stored and saved only after the file is in place.
                File.Copy(DownloadFilePath, CacheFilePath, true);
                File.Delete(DownloadFilePath);
                AssetBundleCacheManager.StoreVersion(mAssetBundleName, mVersion, mValidDays);
                AssetBundleCacheManager.SaveAssetBundleCacheVersions();
                return true;
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }

        public AssetBundle LoadAssetBundle()
        {
            return AssetBundle.LoadFromFile(CacheFilePath);
        }

        /// <summary>
        /// Removes only the partial side file; the cached file is not touched.
        /// </summary>
        public void CleanUpOnError()
        {
            try
            {
                CloseStream();
                if (File.Exists(DownloadFilePath))
                {
                    File.Delete(DownloadFilePath);
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }

        /// <summary>
        /// Also closes the stream, so a download that is never committed or cleaned up does not
        /// keep the side file open.
        /// </summary>
        public override void Dispose()
        {
            CloseStream();
            base.Dispose();
        }

        private void CloseStream()
        {
            if (mStream != null)
            {
                mStream.Dispose();
                mStream = null;
            }
        }
    }
}
