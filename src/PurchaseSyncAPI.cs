/*
 * Syncs a purchase with the server. CreateRequestParams packs the product fields into a JSON
 * object that can be held and fed back later. ValidateRequestParams checks such an object, and
 * Send copies its four fields into the request. The reply becomes a purchase sync model for the
 * success callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PurchaseSyncAPI : AppAPI {
    private Action<AppAPI, ImmutablePurchaseSyncModel> mSucceedCallback;

    public PurchaseSyncAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/purchase/sync";
        // UseTransaction and mIgnoreAppVersionUpdate are set for every instance; PvPBattleCheckAPI
        // is the only other class here that sets mIgnoreAppVersionUpdate.
        UseTransaction = true;
        mIgnoreAppVersionUpdate = true;
    }

    public static JSONClass CreateRequestParams(int productId, string productName, int amountPrice, int vcCount) {
        JSONClass json = new JSONClass();
        // product_id is stored as a string while amount and vc_count are set as integers, so
        // productId 12 becomes "12".
        json["product_id"] = productId.ToString();
        json["product_name"] = productName;
        json["amount"].AsInt = amountPrice;
        json["vc_count"].AsInt = vcCount;

        return json;
    }

    public static bool ValidateRequestParams(JSONNode node) {
        if (node == null) {
            return false;
        }
        // Only product_id is checked; product_name, amount and vc_count may be missing and the
        // node still passes.
        if (node["product_id"] == null) {
            return false;
        }
        return true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePurchaseSyncModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(JSONNode json) {
        // Send does not validate json itself; ValidateRequestParams is the check for it.
        mRequestData["product_id"] = json["product_id"].Value;
        mRequestData["product_name"] = json["product_name"].Value;
        mRequestData["amount"].AsInt = json["amount"].AsInt;
        mRequestData["vc_count"].AsInt = json["vc_count"].AsInt;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            ImmutablePurchaseSyncModel result = new ImmutablePurchaseSyncModel(node);
            mSucceedCallback(this, result);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
