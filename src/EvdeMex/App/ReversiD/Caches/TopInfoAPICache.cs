/*
 * Caches the top info model under one fixed key for 60 seconds, the shortest interval among these
 * caches. On a miss it sends TopInfoAPI with the current session, routing the result to Success or
 * Fail.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class TopInfoAPICache : APICache<MutableTopInfoModel>
    {
        public const string KEY = "TOP_INFO";

        public TopInfoAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 60 * 1000; // 60秒
        }

        protected override void Retrieve()
        {
            var api = new TopInfoAPI(UserManager.Instance.Session);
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
