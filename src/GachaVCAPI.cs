/*
 * Draws from a gacha paid with star pieces. Send records the gacha and sends its id, the draw
 * count and the piece cost the gacha model computes for that count. The reply is then combined
 * with the stored gacha into a result model inside a coroutine.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;

using System;
using System.Collections;
using System.Collections.Generic;

public class GachaVCAPI : AppAPI {

    private Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
    /// <summary>
    /// Held from Send until the reply, so the result model can pair the server's draw data with the
    /// gacha it came from.
    /// </summary>
    private ImmutableGachaModel mGacha;

    public GachaVCAPI(ImmutableSessionModel session) : base(session) {

        mPath           = "/gacha/vc";
        UseTransaction  = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableGachaResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(ImmutableGachaModel gacha, int times) {

        mGacha = gacha;

        mRequestData["gacha_id"]    = gacha.Id;
        mRequestData["times"].AsInt = times;
        mRequestData["vc_count"].AsInt = gacha.GetRequiredStarPiece(times);

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // The model is built only when a callback is registered; the callback runs inside
            // Parse before its single yield.
            UnityUtils.StartCoroutine(Parse(node));
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS

    private IEnumerator Parse(SimpleJSON.JSONNode node) {

        var result = new ImmutableGachaResultModel(mGacha, node);
        mSucceedCallback(this, result);
        yield return null;
    }
}
