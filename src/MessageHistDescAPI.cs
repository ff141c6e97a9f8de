/*
 * Fetches one message from the history by id and type and returns it to the success callback as an
 * ImmutableMessageModel.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using System;

public class MessageHistDescAPI : AppAPI {

    private Action<AppAPI, ImmutableMessageModel> mSucceedCallback;

    public MessageHistDescAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/messagehistdesc";
    }

    #region SEND METHODS

    public void RegisterCallback(Action<AppAPI, ImmutableMessageModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string messageId, AppMessageType type) {

        mRequestData["message_id"] = messageId;
        // The enum member's name is lowercased with invariant-culture rules, so a member spelled
        // ABC is sent as abc regardless of the device locale.
        mRequestData["type"]       = type.ToString().ToLowerInvariant();

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new ImmutableMessageModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
