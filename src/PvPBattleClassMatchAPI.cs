/*
 * Joins class match matchmaking with a deck number, adding a ticket, season and date only when
 * each one is non-null. The reply is reported as an opponent model and the reply's ticket string.
 * The opponent is present only when the reply holds a valid user_id.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class PvPBattleClassMatchAPI : AppAPI {
    private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

    public PvPBattleClassMatchAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/pvpbattle/classmatch";
        mIsMathingAPI = true;
    }

    public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string ticket, int deckNo, string season, string date) {
        // Each optional argument that is null is left out of the request instead of being sent
        // empty; deck_no is always written.
        if (ticket != null) {
            mRequestData["ticket"] = ticket;
        }

        mRequestData["deck_no"].AsInt = deckNo;

        if (season != null) {
            mRequestData["class_match_season"] = season;
        }

        if (date != null) {
            mRequestData["class_match_date"] = date;
        }

        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            PvPBattleOpponentModel opponent = null;
            // A reply without a valid user_id gives a null opponent, and the ticket still reaches
            // the callback.
            if (AppModel.ValidateJSONValue(node, "user_id")) {
                opponent = new PvPBattleOpponentModel(node);
            }

            mSucceedCallback(this, opponent, node["ticket"]);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
