/*
 * Saves the game record of a PvE matched battle to "/battle/gamerecord". The constructor turns off
 * SSL and marks this as a matching API. It also allows plain-text requests and responses and opts
 * out of app API events and version-update handling. Send forwards the record JSON as a string
 * together with the battle identifiers and the mapped result.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// PvEマッチングの対戦結果ゲームレコード保存API
/// </summary>
public class PvEBattleGameRecordAPI : AppAPI
{
    System.Action<AppAPI> mSucceedCallback;

    public PvEBattleGameRecordAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/gamerecord";
        // These flags together set this request apart from the other requests here, which keep the
        // base defaults.
        mUseSSL = false;
        mIsMathingAPI = true;
        mAllowedPlainText = true;
        mAllowedRequestPlainText = true;
        mIgnoreAppAPIEvent = true;
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(System.Action<AppAPI> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string battleNo, string battleId, int tryCount, BattleRecordPvEResult pvEResult, string recordJSON)
    {
        mRequestData["battle_no"] = battleNo;
        // The record is stored as a single string value, not as nested JSON.
        mRequestData["record"] = recordJSON;
        mRequestData["battle_id"] = battleId;
        mRequestData["try_count"] = tryCount.ToString();
        // CLEAR, LOSE and ABORT map to "clear", "lose" and "abort". Any other value writes no
        // "result" key.
        switch (pvEResult)
        {
            case BattleRecordPvEResult.CLEAR:
                mRequestData["result"] = "clear";
                break;
            case BattleRecordPvEResult.LOSE:
                mRequestData["result"] = "lose";
                break;
            case BattleRecordPvEResult.ABORT:
                mRequestData["result"] = "abort";
                break;
        }
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        // The response body is ignored, and a missing callback is tolerated through the
        // null-conditional call.
        mSucceedCallback?.Invoke(this);
    }

    protected override void OnFailure(APIError error)
    {
    }
}
