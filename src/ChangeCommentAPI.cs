/*
 * Posts a new member comment under the user_comment key and, on success, passes the caller the
 * same text it sent, not a value read from the reply; register callbacks before calling Send.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class ChangeCommentAPI : AppAPI {

    private Action<AppAPI, string> mSucceedCallback;

    private string mNewComment;

    public ChangeCommentAPI(ImmutableSessionModel session) : base(session){

        mPath = "/member/changecomment";

    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(string newComment) {

        mNewComment = newComment;
        mRequestData["user_comment"] = newComment;
        // This resolves to the inherited parameterless Send, not back to this overload, so there
        // is no recursion.
        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed (SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            mSucceedCallback(this, mNewComment);
        }
    }

    protected override void OnFailure (APIError error) {

    }

    #endregion // API_EVENTS
}
