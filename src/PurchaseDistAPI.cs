/*
 * Sends a product id and a store receipt to the purchase dist endpoint and reports the reply's
 * before and after values for the vc key as integers.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

public class PurchaseDistAPI : AppAPI {
    private Action<AppAPI, ImmutableBeforeAfterModel<int>> mSucceedCallback;

    public PurchaseDistAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/purchase/dist";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableBeforeAfterModel<int>> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(
            string         product_id,
            string         receipt
    ) {
        // Both values go into the request as strings, exactly as given.
        mRequestData["product_id"] = product_id;
        mRequestData["receipt"] = receipt;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // The model reads the reply's "vc" entry, with 0 passed as its third constructor
            // argument.
            mSucceedCallback(this, new ImmutableBeforeAfterModel<int>(node, "vc", 0));
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
