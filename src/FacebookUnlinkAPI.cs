/*
 * Unlinks Facebook from the session's account through /auth/facebookunlink, sending no extra data.
 * After RegisterCallback, the caller uses the base Send.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using System;

public class FacebookUnlinkAPI : AppAPI {

    private Action<AppAPI> mSucceedCallback;

    public FacebookUnlinkAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/auth/facebookunlink";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // The reply data is ignored; the callback only signals success.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {
    }
}
