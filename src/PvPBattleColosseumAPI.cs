/*
 * Joins colosseum matchmaking for a colosseum id and deck number, adding a ticket when one is
 * supplied. OnSucceed passes on an opponent model only when the reply holds a valid user_id. The
 * reply's ticket always goes to the callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PvPBattleColosseumAPI : AppAPI {
    private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

    public PvPBattleColosseumAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/colosseum";
        mIsMathingAPI = true;
    }

    public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string colosseumId, string ticket, int deckNo) {
        mRequestData["colosseum_id"] = colosseumId;

        // A null ticket is omitted, while colosseum_id and deck_no are always written.
        if (ticket != null) {
            mRequestData["ticket"] = ticket;
        }

        mRequestData["deck_no"].AsInt = deckNo;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            PvPBattleOpponentModel opponent = null;
            // When user_id is missing or invalid the opponent stays null, so the callback gets
            // null plus the ticket.
            if (AppModel.ValidateJSONValue(node, "user_id")) {
                opponent = new PvPBattleOpponentModel(node);
            }

            mSucceedCallback(this, opponent, node["ticket"]);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
