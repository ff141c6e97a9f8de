/*
 * Updates a tutorial progress entry, sending the TutorialStatusBit as an int under tutorial_no and
 * the new value as a string. The reply is parsed into an ImmutableTutorialProgressModel for the
 * success callback. It mirrors the Lilia progress request with a different key and path.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;

public class TutorialProgressAPI : AppAPI {

    private Action<AppAPI, ImmutableTutorialProgressModel> mSucceedCallback;

    public TutorialProgressAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/member/tutorialprogress";
    }

    #region SEND METHODS

    public void RegisterCallback(Action<AppAPI, ImmutableTutorialProgressModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(TutorialStatusBit bit, string newValue) {
        // The cast sends the bit's numeric value, not its name.
        mRequestData["tutorial_no"].AsInt = (int)bit;
        mRequestData["value"] = newValue;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new ImmutableTutorialProgressModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }
    #endregion // API_EVENTS
}
