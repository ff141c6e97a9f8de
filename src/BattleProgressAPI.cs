/*
 * Reports the progress of a wave within a battle to "/battle/progress". Send flattens the wave
 * figures and a BattleKPIDTO's statistics into mRequestData, maps the battle result to a server
 * string, and starts the request. On success the response becomes an ImmutableBattleProgressModel.
 * Abort is called before that model reaches the callback.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class BattleProgressAPI : AppAPI
{
    System.Action<AppAPI, ImmutableBattleProgressModel> mSucceedCallback;

    public BattleProgressAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/progress";
        // mIgnoreAppVersionUpdate is set, as it also is for the battle result request.
        mIgnoreAppVersionUpdate = true;
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, ImmutableBattleProgressModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // Send
    //
    public void Send(
        string battleNo,
        int waveId,
        int tryCount,
        BattleResult result,
        int hpRemain,
        int enemyHpRemain,
        int turn,
        BattleKPIDTO dto,
        int reversalCount)
    {
        // A null DTO is replaced with one built from null, so the property reads below never
        // dereference null.
        dto = dto ?? new BattleKPIDTO(null);
        mRequestData["battle_no"] = battleNo;
        // The wave id is sent under the key "battle_id". Integers here are sent as strings via
        // ToString.
        mRequestData["battle_id"] = waveId.ToString();
        mRequestData["try_count"] = tryCount.ToString();
        mRequestData["hp_remain"] = hpRemain.ToString();
        mRequestData["enemy_hp_remain"] = enemyHpRemain.ToString();
        mRequestData["turn"] = turn.ToString();
        mRequestData["hand_card_uqids"] = dto.UniqueIDs;
        mRequestData["base_damages"] = dto.PhysicsDamage;
        // skill1 is sourced from the DTO's skill figures and skill2 from its combo figures. Keep
        // this pairing in step with the damage keys below.
        mRequestData["skill1_invoke_times"] = dto.SkillTimes;
        mRequestData["skill2_invoke_times"] = dto.ComboTimes;
        mRequestData["skill1_damages"] = dto.SkillDamage;
        mRequestData["skill2_damages"] = dto.ComboDamage;
        mRequestData["reversed_times"] = reversalCount.ToString();

        // WIN and CLEAR both map to "clear", and GIVEUP maps to "abort". Any other value writes no
        // "result" key at all.
        switch (result)
        {
        case BattleResult.WIN:
        case BattleResult.CLEAR:
            mRequestData["result"] = "clear";
            break;
        case BattleResult.LOSE:
            mRequestData["result"] = "lose";
            break;
        case BattleResult.GIVEUP:
            mRequestData["result"] = "abort";
            break;
        }

        Send();
    }

    //
    // succeeded
    //
    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            var info = new ImmutableBattleProgressModel(data);

            // Abort runs first, and only when a callback is registered, so the callback sees an
            // instance that has already been aborted.
            Abort();
            mSucceedCallback(this, info);
        }
    }

    //
    // failure
    //
    protected override void OnFailure(APIError error)
    {
    }
}
