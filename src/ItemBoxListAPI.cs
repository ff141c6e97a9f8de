/*
 * Fetches the item box and passes the raw JSON reply to the success callback without building a
 * model, leaving parsing to the caller. No request fields are set, so the inherited Send is used.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class ItemBoxListAPI : AppAPI {

    private Action<AppAPI, SimpleJSON.JSONNode> mSucceedCallback;

    public ItemBoxListAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/itembox/list";
    }

    public void RegisterCallback(Action<AppAPI, SimpleJSON.JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
