/*
 * Caches BWMatchInfoModel for each match id under its own APICacheTable entry, kept 5 minutes. On
 * a miss, Retrieve sends BWMatchInfoAPI with the session and the id, and the reply goes to
 * Success, which stores it, or Fail, which clears it.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class BWMatchInfoAPICache : APICache<BWMatchInfoModel>
    {
        public const string KEY = "BWMATCH";

        private string mBWMatchId;

        public BWMatchInfoAPICache(string bwMatchId)
        {
            mBWMatchId = bwMatchId;
            // Example: id "123" gives key "BWMATCH123", so different matches never share an entry.
            mAPIKey = KEY + mBWMatchId;
            mCacheInterval = 5 * 60 * 1000; // 5分
        }

        protected override void Retrieve()
        {
            var api = new BWMatchInfoAPI(UserManager.Instance.Session);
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
            api.Send(mBWMatchId);
        }
    }
}
