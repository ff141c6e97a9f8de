/*
 * Logs where an invite came from by sending the from value to the invite-log endpoint; the success
 * callback receives no data from the reply.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class InviteLogAPI : AppAPI {

    private Action<AppAPI> mSucceedCallback;

    public InviteLogAPI(ImmutableSessionModel session) : base(session) {

        // Sets the inherited mIgnoreAppAPIEvent flag, as the page-view and push-read requests also
        // do.
        mIgnoreAppAPIEvent = true;
        mPath = "/member/invitelog";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(string from) {

        mRequestData["from"] = from;
        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
