/*
 * Reports the device push token and the operating push preference for an existing session to
 * /app/pushtoken; success carries no payload.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class PushTokenAPI : AppAPI {

    private Action<AppAPI> mSucceedCallback;

    public PushTokenAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/app/pushtoken";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string pushToken, bool operatingPushEnabled) {
        // A null token is left out, so the request can update only the operating push flag.
        if (pushToken != null) {
            mRequestData["push_token"] = pushToken;
        }
        mRequestData["operating_push"].AsBool = operatingPushEnabled;
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {
    }
}
