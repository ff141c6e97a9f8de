/*
 * Links the session's account to Twitter. The session passed to the constructor goes to the base
 * class. Send places the token, the token secret and a force_update flag into mRequestData before
 * calling the base Send. A successful reply becomes an ImmutableDeviceLinkModel, the same model
 * that the LINE link and passcode calls produce.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Twitter連携API
/// </summary>
public class TwitterLinkAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableDeviceLinkModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TwitterLinkAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/twitterlink";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDeviceLinkModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(String twitterToken, String twitterTokenSecret, bool forceUpdate = true)
    {
        // The token and the secret are stored as given, with no null check, and both are needed
        // together for one link request.
        mRequestData["twitter_token"] = twitterToken;
        mRequestData["twitter_token_secret"] = twitterTokenSecret;
        // force_update defaults to true and is written as a JSON boolean rather than a string.
        mRequestData["force_update"].AsBool = forceUpdate;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // No callback means the reply is never parsed.
            var model = new ImmutableDeviceLinkModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
