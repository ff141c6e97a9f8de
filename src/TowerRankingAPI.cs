/*
 * Requests "/tower/ranking" with a tower season and sets mAllowedPlainText. On success it wraps
 * the reply node in a TowerRankingListModel and hands it to the registered callback with this
 * request as sender.
 */
using System;

using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class TowerRankingAPI : AppAPI
{
    private Action<AppAPI, TowerRankingListModel> mSucceedCallback = null;

    public TowerRankingAPI(ImmutableSessionModel session) :
        base(session)
    {
        mPath = "/tower/ranking";
        mAllowedPlainText = true;
    }

    public void RegisterCallback(
        Action<AppAPI, TowerRankingListModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string towerSeason)
    {
        mRequestData["tower_season"] = towerSeason;
        // The season is placed in mRequestData before the base Send is called, so it goes into
        // this request.
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback is registered.
            var data = new TowerRankingListModel(node);
            mSucceedCallback(this, data);
        }
    }

    /// <summary>
    /// Failure handling is left entirely to the base class and the registered failure callback.
    /// </summary>
    protected override void OnFailure(APIError error) { }
}
