/*
 * Fetches the asset ids of the card box from "/cardbox/assetinfo", with mAllowedPlainText set. On
 * success the "asset_id" array of the response is handed directly to the callback, and no model is
 * built around it.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxAssetInfoAPI : AppAPI
{
    System.Action<AppAPI, SimpleJSON.JSONArray> mSucceedCallback;

    public CardBoxAssetInfoAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/cardbox/assetinfo";
        mAllowedPlainText = true;
    }

    //
    // Callback登録
    //
    public void RegisterCallback(System.Action<AppAPI, SimpleJSON.JSONArray> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            JSONArray array = null;
            // When the response carries no "asset_id" entry, the callback receives null instead of
            // an empty array, so callers must handle null.
            if (node["asset_id"] != null)
            {
                array = node["asset_id"].AsArray;
            }
            mSucceedCallback(this, array);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
