using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    /// <summary>
    /// Caches VsPlayerModel under one fixed key for 5 minutes. On a miss it sends VsPlayerAPI with
    /// the current session, routing the result to Success, which stores it, or the error to Fail,
    /// which clears it.
    /// </summary>
    public class VsPlayerAPICache : APICache<VsPlayerModel>
    {
        public const string KEY = "VS_PLAYER";

        public VsPlayerAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 5 * 60 * 1000; // 5分
        }

        protected override void Retrieve()
        {
            var api = new VsPlayerAPI(UserManager.Instance.Session);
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
