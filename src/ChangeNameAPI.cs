/*
 * Sends a new user name to the member change-name endpoint after stripping line breaks, then
 * reports the cleaned name back through the success callback.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

// ユーザ名を変更するAPIを扱うクラス
public class ChangeNameAPI : AppAPI {

    private Action<AppAPI, string>  mSucceedCallback;

    private string  mNewName;

    public ChangeNameAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/changename";
    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(string newName) {

        // Only the platform's Environment.NewLine sequence is removed, so where it is \n,
        // "Ann\nBob" becomes "AnnBob". A null name throws here, before any request data is set.
        mNewName = newName.Replace(Environment.NewLine, string.Empty);
        mRequestData["user_name"] = mNewName;
        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            mSucceedCallback(this, mNewName);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
