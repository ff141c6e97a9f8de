/*
 * Caches the raw JSON reply of GetNewsAPI under one fixed key, requested without a session, with a
 * cache interval of zero.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches
{
    public sealed class GetNewsAPICache : APICache<JSONNode>
    {
        public const string KEY = "NEWS_UPDATE";

        public GetNewsAPICache()
        {
            mAPIKey = KEY;
            // With 0, IsExpired is true as soon as any time has passed: stored at 1000, a read at
            // 1000 reuses it but a read at 1001 refetches.
            mCacheInterval = 0; // 毎回キャッシュを更新しニュースのダイアログ表示。時刻をまたぐ処理はAPICache.IsExpired内で処理するので0で問題なし。
        }

        protected override void Retrieve()
        {
            var api = new GetNewsAPI();
            api.RegisterCallback(
                (sender, node) =>
                {
                    Success(node);
                },
                (sender, apiError) =>
                {
                    Fail(apiError);
                }
            );
            api.Send();
        }
    }
}
