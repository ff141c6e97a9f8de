/*
 * Asks the auth session path for a session for a device uuid and returns it as an
 * ImmutableSessionModel. Send places the optional push token, the uuid and the OS version into
 * mRequestData. It adds a check code built from the uuid and a salt, the force_create flag as a
 * JSON boolean, and an optional client seed, and then calls the base Send. The constructor also
 * sets mIgnoreAppVersionUpdate.
 */
using UnityEngine;
using System;
using EvvoVex;
using SimpleJSON;
using System.Security.Cryptography;
using System.Text;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;

/// <summary>
/// セッション取得API
/// </summary>
public class SessionAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableSessionModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SessionAPI()
    {
        mPath = "/auth/session";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSessionModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(String uuid, string salt, string pushToken, bool forceCreate = false)
    {
        // A null push token leaves the key out of the request entirely.
        if (pushToken != null)
        {
            mRequestData["push_token"] = pushToken;
        }
        mRequestData["uuid"] = uuid;
        mRequestData["os_version"] = SystemInfo.operatingSystem;

        /* Make CS Code */
        byte[] srcBytes = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(uuid + salt);
        // cs is the MD5 of the UTF-8 bytes of uuid followed directly by salt, with no separator.
        // The 16 hash bytes are each mapped through CharUtils.ByteToString and joined in order, so
        // the salt must be the same one the server expects.
        byte[] dstBytes = System.Security.Cryptography.MD5.Create().ComputeHash(srcBytes);
        StringBuilder csCode = new StringBuilder();
        for (int i = 0; i < dstBytes.Length; i++)
        {
            csCode.Append(CharUtils.ByteToString[dstBytes[i]]);
        }
        mRequestData["cs"] = csCode.ToString() ;
        // force_create defaults to false and is sent as a JSON boolean through AsBool.
        mRequestData["force_create"].AsBool = forceCreate;
        var clientRandomSeed = SecureLibPlugin.GetSignature();
        // The seed key is included only when SecureLibPlugin returns a non-null value.
        if (clientRandomSeed != null){ mRequestData["client_random_seed"] = clientRandomSeed; }
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The reply is parsed only when a success callback has been registered.
            var model = new ImmutableSessionModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
