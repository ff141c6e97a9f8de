/*
 * Sends a power-up request for one base card to "/cardbox/powerup", listing the material cards,
 * the gold and exp, the skill level-up rates and the stat bonuses. The reply is turned into an
 * ImmutablePowerUpResultModel for the success callback. Send keeps the base card's unique id in
 * mBaseUqId, but OnSucceed uses only the response.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxPowerUpAPI : AppAPI
{
    // Power Up
    private Action<AppAPI, ImmutablePowerUpResultModel> mSucceedCallback;
    private string mBaseUqId;

    public CardBoxPowerUpAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/cardbox/powerup";
    }

    /// <summary>
    /// materialCards must be non-null because it is iterated directly; an empty list sends an empty
    /// "material_card_uqid" array.
    /// </summary>
    public void Send(string baseUqId, List<ImmutableCardModel> materialCards, long gold, long exp, double primarySkillLevelUpRate, double secondaryLevelUpRate, int hpPlus, int atkPlus)
    {
        mBaseUqId = baseUqId;
        mRequestData["base_card_uqid"] = mBaseUqId;

        JSONArray materialIds = new JSONArray();
        foreach (ImmutableCardModel card in materialCards)
        {
            materialIds.Add(card.UqId);
        }
        mRequestData["material_card_uqid"] = materialIds;

        // exp and gold go through the float setter, so they are written as floating-point JSON
        // numbers rather than integers.
        mRequestData["exp"].AsFloat = exp;
        mRequestData["gold"].AsFloat = gold;
        // A negative rate leaves its key out of the request; for example, a
        // primarySkillLevelUpRate of -1 omits "skill1_level_up_rate", while 0 sends it as 0.
        if (primarySkillLevelUpRate >= 0)
            mRequestData["skill1_level_up_rate"].AsDouble = primarySkillLevelUpRate;
        if (secondaryLevelUpRate >= 0)
            mRequestData["skill2_level_up_rate"].AsDouble = secondaryLevelUpRate;
        mRequestData["add_hp_plus"].AsInt = hpPlus;
        mRequestData["add_attack_plus"].AsInt = atkPlus;

        Send();
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePowerUpResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new ImmutablePowerUpResultModel(node);
            mSucceedCallback(this, list);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
