/*
 * Caches the raw JSON reply of GetAssetUpdateAPI under one fixed key for 2 minutes. The request is
 * built without a session, and the node goes to Success or Fail as it is.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches
{
    public sealed class GetAssetUpdateAPICache : APICache<JSONNode>
    {
        public const string KEY = "GET_ASSET_UPDATE";

        public GetAssetUpdateAPICache()
        {
            mAPIKey = KEY;
            mCacheInterval = 2 * 60 * 1000; // 2分
        }

        protected override void Retrieve()
        {
            var api = new GetAssetUpdateAPI();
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
