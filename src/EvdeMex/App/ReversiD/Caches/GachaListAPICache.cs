/*
 * Caches the gacha list under one fixed key for 5 minutes and fetches it with GachaListAPI.
 * Required also forces a refetch, whatever the cache age, whenever the cached list reports
 * IsExistSoonEndGacha(5) as true.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public sealed class GachaListAPICache : APICache<MutableGachaListModel>
    {
        public const string KEY = "GACHA_LIST";

        public GachaListAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 5 * 60 * 1000; // 5分
        }

        protected override void Retrieve()
        {
            var api = new GachaListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, list) =>
                {
                    Success(list);
                },
                (sender, apiError) =>
                {
                    Fail(apiError);
                }
            );
            api.Send();
        }

        protected override bool Required()
        {
            if (HasCache)
            {
                // The stored object came from Success with this type, so the cast matches.
                var cached = (MutableGachaListModel)CachedData;
                if (cached != null)
                {
                    if (cached.IsExistSoonEndGacha(5))
                    {
                        return true;
                    }
                }
            }

            // Otherwise the usual rule applies: refetch when missing or expired.
            return base.Required();
        }
    }
}
