/*
 * Caches the battle helper list under one fixed key for 2 minutes. On a miss it sends
 * BattleHelperAPI with the current session, passing the list to Success, which stores it and
 * answers, or the error to Fail, which clears the entry.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class BattleHelperAPICache : APICache<BattleHelperListModel>
    {
        public const string KEY = "BATTLE_HEPLER";

        public BattleHelperAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 2 * 60 * 1000; // 2分
        }

        protected override void Retrieve()
        {
            var api = new BattleHelperAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, helpers) =>
                {
                    Success(helpers);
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
