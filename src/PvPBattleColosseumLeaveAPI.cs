/*
 * Leaves colosseum matchmaking for a ticket. The static Send builds a fresh instance with no
 * callbacks registered and sends through it. The success reply is therefore discarded.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

public class PvPBattleColosseumLeaveAPI : AppAPI {
    private Action<AppAPI> mSucceedCallback;

    public PvPBattleColosseumLeaveAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/colosseumleave";
        mIsMathingAPI = true;
    }

    public static void Send(ImmutableSessionModel session, string ticket) {
        // A null ticket returns before any instance is created or request made.
        if (ticket == null) {
            return;
        }

        PvPBattleColosseumLeaveAPI api = new PvPBattleColosseumLeaveAPI(session);
        api.Send(ticket);
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string ticket) {
        // Repeated null guard, so direct instance callers are covered too.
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
