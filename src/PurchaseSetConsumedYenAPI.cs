/*
 * Sends a monthly amount to the consumed yen endpoint and returns the reply as a purchase age
 * range model, the same model type the purchase limit call returns.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PurchaseSetConsumedYenAPI : AppAPI {
    private Action<AppAPI, MutablePurchaseAgeRangeModel> mSucceedCallback;

    public PurchaseSetConsumedYenAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/purchase//setconsumedyen";
    }

    public void RegisterCallback(Action<AppAPI, MutablePurchaseAgeRangeModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(int monthlyAmount) {
        // Written as an integer through AsInt; nothing here checks the range, so zero or negative
        // amounts go out unchanged.
        mRequestData["monthly_amount"].AsInt = monthlyAmount;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            MutablePurchaseAgeRangeModel result = new MutablePurchaseAgeRangeModel(node);
            mSucceedCallback(this, result);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
