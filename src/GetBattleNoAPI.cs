/*
 * Asks the server for the member's battle numbers and passes both the battle_no and pvp_battle_no
 * values, read as strings from the reply, to the success callback in that order.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;

// バトルNoが返ってくるAPI
public class GetBattleNoAPI : AppAPI {

    private Action<AppAPI, string, string>  mSucceedCallback;

    public GetBattleNoAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/member/getbattleno";
    }

    public void RegisterCallback(Action<AppAPI, string, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // Both values are read only when a callback is registered; otherwise the reply is not
            // read.
            string battleNo       = node["battle_no"];
            string pvpBattleNo    = node["pvp_battle_no"];
            mSucceedCallback(this, battleNo, pvpBattleNo);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
