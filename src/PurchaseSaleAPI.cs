/*
 * Requests the sale list and passes the reply, wrapped in a sale list model, to the success
 * callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PurchaseSaleAPI : AppAPI {
    private Action<AppAPI, ImmutablePurchaseSaleListModel> mSucceedCallback;

    public PurchaseSaleAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/purchase/sale";
        // This is the only endpoint in these files that sets mAllowedPlainText to true.
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePurchaseSaleListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        // With no callback registered the reply is not parsed.
        if (mSucceedCallback != null) {
            ImmutablePurchaseSaleListModel result = new ImmutablePurchaseSaleListModel(node);
            mSucceedCallback(this, result);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
