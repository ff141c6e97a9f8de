/*
 * Leaves class match matchmaking for a ticket. The static Send creates a throwaway instance
 * without callbacks and sends through it. A success reply to that instance is therefore ignored.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

public class PvPBattleClassMatchLeaveAPI : AppAPI {
    private Action<AppAPI> mSucceedCallback;

    public PvPBattleClassMatchLeaveAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/classmatchleave";
        mIsMathingAPI = true;
    }

    public static void Send(ImmutableSessionModel session, string ticket) {
        // With a null ticket, nothing is created and no request is sent.
        if (ticket == null) {
            return;
        }

        PvPBattleClassMatchLeaveAPI api = new PvPBattleClassMatchLeaveAPI(session);
        api.Send(ticket);
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string ticket) {
        // The same guard sits here, so calling the instance Send directly with null also sends
        // nothing.
        if (ticket == null) {
            return;
        }

        mRequestData["ticket"] = ticket;
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
