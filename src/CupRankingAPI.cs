/*
 * Requests the ranking for one cup and ranking type from "/cup/ranking" and passes a
 * CupRankingListModel to the success callback. It follows the same shape as ClassMatchRankingAPI,
 * with "cup_id" in place of "season".
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CupRankingAPI : AppAPI {
    // get ranking
    private Action<AppAPI, CupRankingListModel> mSucceedCallback;

    public CupRankingAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cup/ranking";
        mAllowedPlainText = true;
    }

    /// <summary>
    /// Both arguments are stored as strings, and the server's reply alone builds the model.
    /// </summary>
    public void Send(string cupId, string type) {
        mRequestData["cup_id"] = cupId;
        mRequestData["type"] = type;
        Send();
    }

    public void RegisterCallback(Action<AppAPI, CupRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var com = new CupRankingListModel(node);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
