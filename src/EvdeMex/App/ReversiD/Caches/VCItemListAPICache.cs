/*
 * Caches the VC item list under one fixed key for 2 minutes. On a miss it sends VCItemListAPI with
 * the current session and passes the ImmutableVCItemListModel to Success, which stores it, or the
 * error to Fail.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class VCItemListAPICache : APICache<ImmutableVCItemListModel>
    {
        public const string KEY = "VC_ITEM_LIST";

        public VCItemListAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 2 * 60 * 1000; // 2分
        }

        protected override void Retrieve()
        {
            var api = new VCItemListAPI(UserManager.Instance.Session);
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
