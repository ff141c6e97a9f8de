/*
 * Checks a PvP battle by its number. Send records the number in BattleNo and sends it as
 * pvp_battle_no. OnSucceed pairs BattleNo with the reply, so the check model carries the battle it
 * was asked about.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PvPBattleCheckAPI : AppAPI {
    /// <summary>
    /// Set only by Send and null until Send is called; a second Send replaces it.
    /// </summary>
    public string BattleNo {
        get; private set;
    }

    private Action<AppAPI, ImmutablePvPBattleCheckModel> mSucceedCallback;

    public PvPBattleCheckAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/check";

        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string pvpBattleNo) {
        BattleNo = pvpBattleNo;

        mRequestData["pvp_battle_no"] = BattleNo;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // BattleNo comes from the request, not the reply.
            ImmutablePvPBattleCheckModel check = new ImmutablePvPBattleCheckModel(BattleNo, node);
            mSucceedCallback(this, check);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
