/*
 * Joins matchmaking for a bwmatch id and deck number, adding a ticket when one is given. OnSucceed
 * reports an opponent model only when the reply holds a valid user_id, together with the reply's
 * ticket. The caller can therefore get a null opponent along with a ticket.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PvPBattleBWMatchAPI : AppAPI {
    private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

    public PvPBattleBWMatchAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/bwmatch";
        mIsMathingAPI = true;
    }

    public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string bwMatchId, string ticket, int deckNo) {
        mRequestData["bwmatch_id"] = bwMatchId;

        mRequestData["deck_no"].AsInt = deckNo;

        // A null ticket leaves the field out of the request.
        if (ticket != null) {
            mRequestData["ticket"] = ticket;
        }

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            PvPBattleOpponentModel opponent = null;
            // Without a valid user_id the opponent stays null and only the ticket is passed on.
            if (AppModel.ValidateJSONValue(node, "user_id")) {
                opponent = new PvPBattleOpponentModel(node);
            }

            // node["ticket"] becomes a string through SimpleJSON's implicit conversion.
            mSucceedCallback(this, opponent, node["ticket"]);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
