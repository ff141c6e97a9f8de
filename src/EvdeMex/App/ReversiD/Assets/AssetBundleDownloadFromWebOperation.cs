/*
 * Fetches one asset bundle over HTTP with UnityWebRequest, or skips the request when the cache
 * manager already holds the wanted version. The constructor picks the path: a null version becomes
 * an error, a cached version only refreshes its cache time and leaves m_WebRequest null, and
 * otherwise it builds a request with a cache-writing handler that is not sent until Send is
 * called. OnUpdate copies request or handler errors into m_Error. OnUpdateEnd either loads the
 * cached file, or checks the download, commits it through the handler and loads the bundle from
 * it.
 */
using EvdeMex.App.ReversiD.Cache;
using UnityEngine;
using UnityEngine.Networking;

namespace EvdeMex.App.ReversiD.Assets {
    /// <summary>
    /// ダウンロード処理(Web経由)
    /// </summary>
    public class AssetBundleDownloadFromWebOperation : AssetBundleDownloadOperation {

        /// <summary>
        /// キャッシュ用バッファサイズ:512KB
        /// </summary>
        private const int BUFFER_SIZE = 512 * 1024;

        /// <summary>
        /// リクエスト(UnityWebRequest)
        /// </summary>
        private UnityWebRequest m_WebRequest;

        /// <summary>
        /// データハンドラ
        /// </summary>
        private DownloadHandlerPreallocatedBuffer m_DownloadHandler;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="assetBundleName">アセットバンドル名</param>
        /// <param name="url">URL</param>
        /// <param name="version">バージョン</param>
        public AssetBundleDownloadFromWebOperation(string assetBundleName, string url, string version,
            int validDays, bool forceDownload = false) : base(assetBundleName) {
            // m_WebRequest stays null here, so IsDone reports true at once and OnUpdateEnd stops
            // at its error check.
            if (version == null) {
                m_Error = "Invalid AssetBundleName: " + assetBundleName;
                return;
            }

            // forceDownload skips this check. Returning leaves m_WebRequest null, which later
            // selects the cache branch of OnUpdateEnd and makes progress report 1.
            if (forceDownload == false && AssetBundleCacheManager.IsVersionCached(assetBundleName, version)) {
                AssetBundleCacheManager.UpdateCacheTime(assetBundleName);
                return;
            }

            // Example: url "x/a" with version "3" gives "x/a?v=3"; an empty version leaves the url
            // unchanged.
            m_Url = GetUrl(url, version);
            m_WebRequest = UnityWebRequest.Get(m_Url);

            // キャッシュ用のメモリも同時に確保
            var cacheBuffer = new byte[BUFFER_SIZE];

            // キャッシュ対応用のデータハンドラーをセット
            m_DownloadHandler = new DownloadHandlerPreallocatedBuffer(
                cacheBuffer, assetBundleName, version, validDays, forceDownload
            );
            // Prepare runs before the handler is attached. On failure the error set below makes
            // hasWebRequest false, so Send never sends this request.
            var isPrepared = m_DownloadHandler.Prepare();
            m_WebRequest.downloadHandler = m_DownloadHandler;

            // 準備失敗、ダウンロード中止
            if (isPrepared == false) {
                m_Error = $"Failed to prepare downloading: {assetBundleName}.";
            }
        }

        /// <summary>
        /// 送信可能なリクエストを保持しているかどうか
        /// </summary>
        public bool hasWebRequest => (m_Error == null && m_WebRequest != null);

        /// <summary>
        /// リクエスト済み?
        /// </summary>
        public bool isSended { get; private set; } = false;

        /// <summary>
        /// リクエストを送信
        /// </summary>
        public void Send() {
            // Repeated calls are ignored, as are calls on the cache path or after an error.
            if (hasWebRequest == false || isSended) return;
            m_WebRequest.SendWebRequest();
            isSended = true;
        }

        /// <summary>
        /// リクエストを中断
        /// </summary>
        public void Abort() {
            // After OnUpdateEnd disposes the request the field is null, so a late Abort does
            // nothing.
            if (hasWebRequest == false) return;
            m_WebRequest.Abort();
        }

        /// <summary>
        /// URL取得
        /// </summary>
        /// <returns>URL</returns>
        /// <param name="url">URL(ベース)</param>
        /// <param name="query">クエリ文字列</param>
        private static string GetUrl(string url, string query) {
            return string.IsNullOrEmpty(query) ? url : url + "?v=" + query;
        }

        /// <summary>
        /// 処理が完了しているかどうか
        /// </summary>
        protected override bool IsDone() {
            // Covers both a cache hit and an invalid version, since neither creates a request.
            if (m_WebRequest == null) {
                return true;
            }

            // Any recorded error ends the operation early, even before the request was sent.
            if (string.IsNullOrEmpty(m_Error) == false) {
                return true;
            }

            return m_WebRequest.isDone;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void OnUpdate() {
            if (m_WebRequest != null) {
                // リクエスト側のエラー状態を確認
                if (m_WebRequest.isNetworkError || m_WebRequest.isHttpError) {
                    // The return skips the handler check, but CheckOverrideWithHandlerError may
                    // later replace this message with the handler's.
                    m_Error = string.Concat("WebRequest Error\nurl: ",
                        m_WebRequest.url,
                        "\nresponse: ",
                        m_WebRequest.responseCode);
                    return;
                }
            }

            // ハンドラ側のエラー状態を確認
            if (m_DownloadHandler != null) {
                if (m_DownloadHandler.Error != null) {
                    m_Error = "DownloadHandler Error: " + m_DownloadHandler.Error;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs only on failure paths of the download branch: when an error exists and the handler
        /// reports its own non-empty error, the handler's message wins.
        /// </summary>
        private void CheckOverrideWithHandlerError() {
            if (string.IsNullOrEmpty(m_Error) == false && m_DownloadHandler != null) {
                if (string.IsNullOrEmpty(m_DownloadHandler.Error) == false) {
                    m_Error = "DownloadHandler Error(override): " + m_DownloadHandler.Error;
                }
            }
        }

        /// <summary>
        /// 更新処理の終了時に呼ばれる
        /// </summary>
        protected override void OnUpdateEnd() {
            // A null request here means the constructor found the version in the cache.
            if (m_WebRequest == null) { // キャッシュから
                // 既にエラーがあれば終了
                if (m_Error != null) return;

                // キャッシュされたファイルからロードする
                var hashName = AssetBundleCacheManager.GetFileName(assetBundleName, 0);
                var path = AssetBundleCacheManager.GetCacheFilePath(hashName);
                assetBundle = AssetBundle.LoadFromFile(path);

                // アセットバンドルのロードに失敗した場合、
                // キャッシュファイルが破損したと見て、バージョン情報を削除しておく
                if (assetBundle == null) {
                    // Saving right after removal persists the dropped version entry for this
                    // bundle.
                    AssetBundleCacheManager.RemoveVersion(assetBundleName);
                    AssetBundleCacheManager.SaveAssetBundleCacheVersions();
                    m_Error = "Asset File broken.";
                }
            } else { // Webからのダウンロード
                // 空のファイルだった場合はエラーとして落とす
                if (m_WebRequest.downloadedBytes == 0uL && string.IsNullOrEmpty(m_Error)) {
                    // Only set when no earlier error exists, so a more specific message is kept.
                    m_Error = "Downloaded Bytes is Zero: " + m_Url;
                }

                // Disposing first means name and progress report the cache text and 1 from here
                // on.
                m_WebRequest.Dispose();
                m_WebRequest = null;

                if (string.IsNullOrEmpty(m_Error) == false) {
                    // Every failure in this branch lets the handler clean up before the message is
                    // finalised.
                    m_DownloadHandler.CleanUpOnError();
                    // ダウンロードハンドラの中で壊れている場合はファイルが壊れていると他所で見れるのでエラー報告を差し替え
                    CheckOverrideWithHandlerError();
                    return;
                }

                // ダウンロードデータをキャッシュに確定
                var commit = m_DownloadHandler.Commit();
                // On a failed commit the message is taken from the handler itself.
                if (commit == false) {
                    m_Error = m_DownloadHandler.Error;
                    CheckOverrideWithHandlerError();
                    return;
                }

                // ダウンロードしたファイルからロードする
                var ab = m_DownloadHandler.LoadAssetBundle();
                // The handler loads from the committed cache file, not from the request's buffer.
                if (ab == null) {
                    m_Error = "AssetBundle.LoadFromFile failed: " + assetBundleName;
                    CheckOverrideWithHandlerError();
                } else {
                    assetBundle = ab;
                }
            }
        }

        #region implemented abstract members of OperationBase
        /// <summary>
        /// 表示名を取得
        /// </summary>
        public override string name {
            get {
                // Three labels: the cache case, a request not yet sent, and a request in flight.
                return m_WebRequest == null
                    ? $"キャッシュから「{assetBundleName}」をダウンロード中"
                    : $"UnityWebRequest経由で「{assetBundleName}」をダウンロード{(isSended ? "中" : "待ち")}";
            }
        }

        /// <summary>
        /// 進行度
        /// </summary>
        public override float progress {
            get {
                // 1 for the cache path and after the request has been disposed.
                return m_WebRequest == null ? 1f : m_WebRequest.downloadProgress;
            }
        }
        #endregion
    }
}
