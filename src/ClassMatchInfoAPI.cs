/*
 * Fetches class match information from "/classmatch/info" and hands the success callback an
 * ImmutableClassMatchInfoModel. No request fields are set here, and the model is built when the
 * reply arrives.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class ClassMatchInfoAPI : AppAPI
{
    // get info
    private Action<AppAPI, ImmutableClassMatchInfoModel> mSucceedCallback;

    public ClassMatchInfoAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/classmatch/info";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableClassMatchInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model also receives APIClock.Instance.Now, read at the moment the response is
            // handled rather than when the request was sent.
            var com = new ImmutableClassMatchInfoModel(APIClock.Instance.Now, node);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
