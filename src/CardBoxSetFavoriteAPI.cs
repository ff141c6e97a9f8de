/*
 * Saves the player's favorite cards through "/cardbox/setfavorite" by sending their unique ids as
 * "favorite_card_uqid". The success callback receives only the API object, since the reply body is
 * not read.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

public class CardBoxSetFavoriteAPI : AppAPI {
    // SetFavorite
    private Action<AppAPI> mSucceedCallback;
    /// <summary>
    /// Holds the list passed to Send; the reference is stored rather than copied, so later changes
    /// to the caller's list show here.
    /// </summary>
    private List<ImmutableCardModel> mFavorite;

    public CardBoxSetFavoriteAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/setfavorite";
    }

    public void Send(List<ImmutableCardModel> favoriteList)
    {
        mFavorite = favoriteList;

        JSONArray array = new JSONArray();
        foreach(var model in mFavorite) {
            array.Add(model.UqId);
        }

        mRequestData["favorite_card_uqid"] = array;
        Send();
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Success is signalled without any data, so callers that need the new favorites must
            // keep their own list.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
