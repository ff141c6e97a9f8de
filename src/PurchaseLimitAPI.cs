/*
 * Sends the purchase limit request, sometimes with an age range, and returns the reply as a
 * purchase age range model.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PurchaseLimitAPI : AppAPI {
    private Action<AppAPI, MutablePurchaseAgeRangeModel> mSucceedCallback;

    public PurchaseLimitAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/purchase/limit";
    }

    public void RegisterCallback(Action<AppAPI, MutablePurchaseAgeRangeModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(PurchaseAgeZone ageZone) {
        // Only NO_CHARGE, RANGE_2 and RANGE_3 are sent, as their integer enum value; any other
        // zone sends the request with no age_range field.
        if (ageZone == PurchaseAgeZone.NO_CHARGE || ageZone == PurchaseAgeZone.RANGE_2 || ageZone == PurchaseAgeZone.RANGE_3) {
            mRequestData["age_range"].AsInt = (int)ageZone;
        }

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        // The result model is built only when a callback is registered.
        if (mSucceedCallback != null) {
            MutablePurchaseAgeRangeModel result = new MutablePurchaseAgeRangeModel(node);
            mSucceedCallback(this, result);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
