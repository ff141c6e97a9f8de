/*
 * Links a Facebook token to the account of an existing session and returns the device link parsed
 * from the reply data. It requires a session, posts to /auth/facebooklink and reports through the
 * registered callbacks.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using System;

public class FacebookLinkAPI : AppAPI {

    private Action<AppAPI, ImmutableDeviceLinkModel> mSucceedCallback;

    public FacebookLinkAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/auth/facebooklink";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDeviceLinkModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string accessToken, bool forceUpdate = true) {
        mRequestData["facebook_token"] = accessToken;
        // force_update defaults to true and is always sent as a boolean.
        mRequestData["force_update"].AsBool = forceUpdate;
        Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // Built from the data node that CheckAppVersions passes on success.
            ImmutableDeviceLinkModel deviceLink = new ImmutableDeviceLinkModel(node);
            mSucceedCallback(this, deviceLink);
        }
    }

    protected override void OnFailure(APIError error) {
    }
}
