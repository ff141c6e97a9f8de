/*
 * Searches custom battles by a set of filters and returns the matches as a
 * CustomBattleSearchListModel. Send turns its arguments into request fields: the numeric bounds
 * and bonus flag are always sent, the bet type, name and tag only when set, and the deck-type list
 * becomes four separate boolean flags.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class CustomBattleSearchDetailAPI : AppAPI
{
	private Action<AppAPI, CustomBattleSearchListModel> mSucceedCallback;

	public CustomBattleSearchDetailAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/searchdetail";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleSearchListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(CustomBattleBetType betBattleCoin, string name, int capacityUserNumMin, int capacityUserNumMax, int deckCostMin, int deckCostMax, List<DeckMaster> deckMasterList, string tag, int entryRemainMin, bool isBonus)
	{
		// An enum value of zero sends no "bet_battle_coin"; any other value sends true only for
		// COIN and false otherwise.
		if (betBattleCoin != 0)
		{
			base.RequestData["bet_battle_coin"].AsBool = (betBattleCoin == CustomBattleBetType.COIN);
		}
		if (name != null)
		{
			base.RequestData["name"] = name;
		}
		// Both bounds are sent as given, with no check here that the minimum is at most the
		// maximum.
		base.RequestData["capacity_user_num_min"].AsInt = capacityUserNumMin;
		base.RequestData["capacity_user_num_max"].AsInt = capacityUserNumMax;
		base.RequestData["deck_cost_min"].AsInt = deckCostMin;
		base.RequestData["deck_cost_max"].AsInt = deckCostMax;
		// A null list counts as empty, so all four "need_deck_type_*" flags go out false.
		if (deckMasterList == null)
		{
			deckMasterList = new List<DeckMaster>();
		}
		base.RequestData["need_deck_type_beatdown"].AsBool = deckMasterList.Contains(DeckMaster.BEATDOWN);
		base.RequestData["need_deck_type_combination"].AsBool = deckMasterList.Contains(DeckMaster.COMBINATION);
		base.RequestData["need_deck_type_control"].AsBool = deckMasterList.Contains(DeckMaster.CONTROL);
		base.RequestData["need_deck_type_deck"].AsBool = deckMasterList.Contains(DeckMaster.DECK);
		// Only the exact string "none" leaves "tag" out; every other value is sent as given.
		if (tag != "none")
		{
			base.RequestData["tag"] = tag;
		}
		base.RequestData["entry_remain_min"].AsInt = entryRemainMin;
		base.RequestData["is_bonus"].AsBool = isBonus;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CustomBattleSearchListModel obj = new CustomBattleSearchListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
