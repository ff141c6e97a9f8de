/*
 * Requests the detailed class match report for one season from "/classmatch/reportdetail" and
 * passes an ImmutableSeasonReportDetailModel to the success callback. The season string is sent as
 * given, and the detail model is built from the reply only.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class ClassMatchSeasonReportDetailAPI : AppAPI
{
    // get season report detail
    private Action<AppAPI, ImmutableSeasonReportDetailModel> mSucceedCallback;

    public ClassMatchSeasonReportDetailAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/classmatch/reportdetail";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSeasonReportDetailModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Uses the same "season" key as ClassMatchRankingAPI.
    /// </summary>
    public void Send(string season) {
        mRequestData["season"] = season;
        Send();
    }

    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            // Built only when a success callback is registered.
            var com = new ImmutableSeasonReportDetailModel(data);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
