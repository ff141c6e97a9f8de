/*
 * Creates a custom battle through "/custombattle/create" by copying the fields of a
 * CustomBattleAreaInputModel into the request. The reply is passed to the success callback as an
 * ImmutableDistRewardsModel. Send sets every field before sending, and the input is not kept
 * afterward.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

public class CustomBattleCreateAPI : AppAPI {
    // create custom battle
    private Action<AppAPI, ImmutableDistRewardsModel> mSucceedCallback;

    public CustomBattleCreateAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/custombattle/create";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDistRewardsModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(CustomBattleAreaInputModel input) {
        mRequestData["custom_battle_name"] = input.Name;
        mRequestData["bet_battle_coin"].AsInt = input.BetBattleCoin;
        // An empty or null password leaves the "password" key out of the request.
        if (!string.IsNullOrEmpty(input.Password))
            mRequestData["password"] = input.Password;
        mRequestData["capacity_user_num"].AsInt = input.MaxCapacity;
        mRequestData["entry_duration_min"].AsInt = input.EntryDuration;
        mRequestData["deck_cost"].AsInt = input.MaxDeckCost;
        // Each of the four deck types becomes its own boolean; for example, a list holding only
        // BEATDOWN and CONTROL sends true, false, true, false for beatdown, combination, control
        // and deck.
        mRequestData["need_deck_type_beatdown"].AsBool = input.DeckMasterList.Contains(DeckMaster.BEATDOWN);
        mRequestData["need_deck_type_combination"].AsBool = input.DeckMasterList.Contains(DeckMaster.COMBINATION);
        mRequestData["need_deck_type_control"].AsBool = input.DeckMasterList.Contains(DeckMaster.CONTROL);
        mRequestData["need_deck_type_deck"].AsBool = input.DeckMasterList.Contains(DeckMaster.DECK);
        // NONE omits "tag"; any other value sends the enum member's name converted with
        // ToLowerInvariant.
        if (input.Tag != CustomBattleTagType.NONE)
            mRequestData["tag"] = input.Tag.ToString().ToLowerInvariant();

        // Board ids keep the order of input.BoardIdList, and an empty list sends an empty array.
        JSONArray jsonBoards = new JSONArray();
        foreach (var boardId in input.BoardIdList) {
            jsonBoards.Add(boardId);
        }
        mRequestData["board_id_list"] = jsonBoards;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new ImmutableDistRewardsModel(node);
            mSucceedCallback(this, list);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
