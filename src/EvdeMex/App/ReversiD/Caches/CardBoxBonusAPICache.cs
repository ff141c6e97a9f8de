/*
 * Caches the card box bonus model under one fixed key for 5 minutes. On a miss it sends
 * CardBoxBonusAPI, which is built without a session, and passes the result to Success or the error
 * to Fail.
 */
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public sealed class CardBoxBonusAPICache : APICache<MutableCardBoxBonusModel>
    {
        public const string KEY = "CARD_BOX_BONUS";

        public CardBoxBonusAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 5 * 60 * 1000; // 5分
        }

        protected override void Retrieve()
        {
            var api = new CardBoxBonusAPI();
            api.RegisterCallback(
                (sender, bonus) =>
                {
                    Success(bonus);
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
