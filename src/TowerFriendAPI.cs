/*
 * Requests "/tower/friend" with a tower season and stage id. On success the reply node is wrapped,
 * together with "friend", in a UserListModel<FriendModel> and handed to the registered callback
 * with this request as sender.
 */
using System;

using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class TowerFriendAPI : AppAPI
{
    private Action<AppAPI, UserListModel<FriendModel>> mSucceedCallback = null;

    public TowerFriendAPI(ImmutableSessionModel session) :
        base(session)
    {
        mPath = "/tower/friend";
    }

    public void RegisterCallback(
        Action<AppAPI, UserListModel<FriendModel>> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        // The failure callback goes into the base class field; OnFailure here adds nothing.
        mFailureCallback = failureCallback;
    }

    public void Send(string towerSeason, string stageId)
    {
        mRequestData["tower_season"] = towerSeason;
        mRequestData["stage_id"] = stageId;

        // Both parameters are placed in mRequestData before the base Send is called, so they go
        // into this request.
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback is registered.
            var data = new UserListModel<FriendModel>(node, "friend");
            mSucceedCallback(this, data);
        }
    }

    protected override void OnFailure(APIError error) { }
}
