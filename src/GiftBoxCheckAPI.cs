/*
 * Calls the gift-box check endpoint with no request fields and, on success, notifies the callback
 * without passing any data from the reply.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class GiftBoxCheckAPI : AppAPI {

    private Action<AppAPI> mSucceedCallback;

    public GiftBoxCheckAPI(ImmutableSessionModel session) : base(session) {

        mPath           = "/giftbox/check";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // The response node is not read; the caller only learns that the call succeeded.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
