/*
 * Spins the Othelloto for a given gacha and season, storing the gacha so the reply can be turned
 * into an ImmutableGachaResultModel paired with it. This is the same result type the star-piece
 * gacha returns.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;

using System;

public class OthellotoSpinAPI : AppAPI {

    private Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
    private ImmutableGachaModel mGacha;

    public OthellotoSpinAPI(ImmutableSessionModel session) : base(session) {

        mPath           = "/othelloto/spin";
        this.UseTransaction  = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableGachaResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(ImmutableGachaModel gacha, string season) {

        mGacha = gacha;

        // A null gacha throws here, before any request is sent.
        mRequestData["gacha_id"] = mGacha.Id;
        mRequestData["season"]   = season;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // Unlike the star-piece gacha, the result is built and delivered directly here rather
            // than inside a coroutine.
            var model = new ImmutableGachaResultModel(mGacha, node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
