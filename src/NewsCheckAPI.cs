/*
 * Calls the news check endpoint with no request fields and, on success, only notifies the
 * callback; the reply is not read.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

public class NewsCheckAPI : AppAPI {
    private Action<AppAPI> mSucceedCallback;

    public NewsCheckAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/news/check";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        // If no callback is registered, success does nothing.
        if (mSucceedCallback != null) {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
