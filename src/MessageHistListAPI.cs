/*
 * Fetches the message history list and parses it into an ImmutableMessageListModel, the same model
 * type the current-message request returns. No request fields are added, so the inherited Send is
 * used.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class MessageHistListAPI : AppAPI {

    private Action<AppAPI, ImmutableMessageListModel> mSucceedCallback;

    public MessageHistListAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/messagehistlist";
    }

    #region SEND METHODS

    public void RegisterCallback(Action<AppAPI, ImmutableMessageListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // Built only when a callback is registered.
            var model = new ImmutableMessageListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
