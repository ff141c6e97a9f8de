/*
 * Requests the login bonus and, when a success callback is registered, parses the reply into an
 * ImmutableLoginBonusModel. It adds no request fields, so callers use the inherited Send after
 * registering.
 */
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class LoginBonusAPI : AppAPI {

    private Action<AppAPI, ImmutableLoginBonusModel> mSucceedCallback;

    public LoginBonusAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/loginbonus";
    }

    #region SEND METHODS

    public void RegisterCallback(Action<AppAPI, ImmutableLoginBonusModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // The second constructor argument is always false for this request.
            var model = new ImmutableLoginBonusModel(node, false);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
