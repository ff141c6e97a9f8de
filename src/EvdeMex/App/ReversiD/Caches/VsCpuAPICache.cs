/*
 * Caches VsCpuModel under one fixed key for 5 minutes. On a miss it sends VsCpuAPI with the
 * current session, routing the result to Success, which stores it, or the error to Fail, which
 * clears it.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class VsCpuAPICache : APICache<VsCpuModel>
    {
        public const string KEY = "VS_CPU";

        public VsCpuAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 5 * 60 * 1000; // 5分
        }

        protected override void Retrieve()
        {
            var api = new VsCpuAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, data) =>
                {
                    Success(data);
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
