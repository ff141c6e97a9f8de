/*
 * Updates a Lilia progress entry: the status bit goes as an int under lilia_no and the new value
 * as a string under value. The reply is parsed into an ImmutableLiliaProgressModel for the success
 * callback.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;

public class LiliaProgressAPI : AppAPI {

    private Action<AppAPI, ImmutableLiliaProgressModel> mSucceedCallback;

    public LiliaProgressAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/liliaprogress";
    }

    #region SEND METHODS

    public void RegisterCallback(Action<AppAPI, ImmutableLiliaProgressModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(LiliaStatusBit bit, string newValue) {

        // The enum is cast to its underlying int, so the server sees the bit's numeric value, not
        // its name.
        mRequestData["lilia_no"].AsInt	= (int)bit;
        mRequestData["value"] 			= newValue;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new ImmutableLiliaProgressModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }
    #endregion // API_EVENTS
}
