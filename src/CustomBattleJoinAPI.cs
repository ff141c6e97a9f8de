/*
 * Joins a custom battle by id, with an optional password and a tag saying how the battle was
 * found, and passes the response as an ImmutableDistRewardsModel to the success callback.
 * RegisterCallback must run before the reply arrives, because OnSucceed does nothing when no
 * callback is set.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System;

public class CustomBattleJoinAPI : AppAPI
{
	private Action<AppAPI, ImmutableDistRewardsModel> mSucceedCallback;

	public CustomBattleJoinAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/join";
	}

	public void RegisterCallback(Action<AppAPI, ImmutableDistRewardsModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string battleId, string password, BattleSearchType SearchType)
	{
		base.RequestData["custom_battle_id"] = battleId;
		if (password != null)
		{
			base.RequestData["password"] = password;
		}
		// RECOMMEND, ID and SEARCH map to "recommend", "searchid" and "searchdetail"; any other
		// value sends no "join_from".
		switch (SearchType)
		{
		case BattleSearchType.RECOMMEND:
			base.RequestData["join_from"] = "recommend";
			break;
		case BattleSearchType.ID:
			base.RequestData["join_from"] = "searchid";
			break;
		case BattleSearchType.SEARCH:
			base.RequestData["join_from"] = "searchdetail";
			break;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ImmutableDistRewardsModel obj = new ImmutableDistRewardsModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
