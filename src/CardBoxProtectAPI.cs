/*
 * Turns protection on or off for one card through "/cardbox/protect". Send remembers the card's
 * unique id and the requested state. OnSucceed hands those same two values to the success callback
 * and does not read the response body.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

public class CardBoxProtectAPI : AppAPI {
    // Base Card Protect
    private Action<AppAPI, string, bool> mSucceedCallback;
    private string mUqId;
    private bool mIsProtect;

    public CardBoxProtectAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/protect";
    }

    public void Send(string uqId, bool isProtect)
    {
        mUqId = uqId;
        mIsProtect = isProtect;
        mRequestData["card_uqid"] = mUqId;
        // The flag is sent as the string "true" or "false", not as a JSON boolean.
        mRequestData["switch"] = mIsProtect ? "true" : "false";
        Send();
    }

    public void RegisterCallback(Action<AppAPI, string, bool> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Reports the state that was asked for in Send; nothing from node is used.
            mSucceedCallback(this, mUqId, mIsProtect);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
