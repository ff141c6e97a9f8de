/*
 * Fetches the class match season report list from "/classmatch/report" and hands an
 * ImmutableSeasonReportListModel to the success callback. The class sets no request fields of its
 * own and keeps no state besides the callbacks.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class ClassMatchSeasonReportAPI : AppAPI
{
    // get season report
    private Action<AppAPI, ImmutableSeasonReportListModel> mSucceedCallback;

    public ClassMatchSeasonReportAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/classmatch/report";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSeasonReportListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// The whole reply node goes to the model's constructor.
    /// </summary>
    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            var com = new ImmutableSeasonReportListModel(data);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
