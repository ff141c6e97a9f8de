/*
 * Requests class match rankings for one season and ranking type from "/classmatch/ranking" and
 * passes a ClassMatchRankingListModel to the success callback. Send writes both arguments as
 * strings and sends at once.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class ClassMatchRankingAPI : AppAPI {
    // get ranking
    private Action<AppAPI, ClassMatchRankingListModel> mSucceedCallback;

    public ClassMatchRankingAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/classmatch/ranking";
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, ClassMatchRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// season and type are sent as given; repeated calls on one object overwrite the same two keys.
    /// </summary>
    public void Send(string season, string type) {
        mRequestData["season"] = season;
        mRequestData["type"] = type;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var com = new ClassMatchRankingListModel(node);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
