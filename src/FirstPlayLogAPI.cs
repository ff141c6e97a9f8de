/*
 * Reports first-play progress events to the server, each identified by a FirstPlayLogId cast to
 * int under log_id. The tribe-test helpers pick the log id themselves and add question or result
 * fields. The success callback receives the raw response node.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

using System;

public class FirstPlayLogAPI : AppAPI {
    private Action<AppAPI, SimpleJSON.JSONNode> mSucceedCallback;
    private string  mNewName;

    public FirstPlayLogAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/firstplaylog";
    }

    public void RegisterCallback(Action<AppAPI, SimpleJSON.JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(FirstPlayLogId id) {

        mRequestData["log_id"].AsInt = (int)id;
        this.Send();
    }

    /// <summary>
    /// Logged under the TRIBE_TEST_START id, with the question number attached.
    /// </summary>
    public void SendWithTribeTestSkipQuestionNo(int questionNo) {
        mRequestData["log_id"].AsInt = (int)FirstPlayLogId.TRIBE_TEST_START;
        mRequestData["question_no"].AsInt = questionNo;
        this.Send();
    }

    public void SendWithTribeTestResult(int resultId) {
        mRequestData["log_id"].AsInt = (int)FirstPlayLogId.TRIBE_TEST_RESULT;
        mRequestData["question_result"].AsInt = resultId;
        this.Send();
    }

    /// <summary>
    /// A positive recommendedResultId is sent as question_result; otherwise the skipped question
    /// number goes in question_no. E.g. (3, 5) sends question_result 3 and question_select 5, while
    /// (0, 5, 4) sends question_no 4 and question_select 5.
    /// </summary>
    public void SendWithTribeTestEnd(int recommendedResultId, int selectedResultId, int skipQuestionNo = 0) {
        mRequestData["log_id"].AsInt = (int)FirstPlayLogId.TRIBE_TEST_END;            
        if (recommendedResultId > 0) {
            mRequestData["question_result"].AsInt = recommendedResultId;
        }
        else {
            mRequestData["question_no"].AsInt = skipQuestionNo;
        }

        mRequestData["question_select"].AsInt = selectedResultId;
        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
