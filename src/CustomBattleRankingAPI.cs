/*
 * Fetches the ranking for one custom battle by id and passes it to the success callback as a
 * CustomBattleRankingListModel built from the whole response node. Callbacks are registered first,
 * then Send(battleId) fills "custom_battle_id" and calls the inherited Send.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleRankingAPI : AppAPI
{
	private Action<AppAPI, CustomBattleRankingListModel> mSucceedCallback;

	public CustomBattleRankingAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/ranking";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string battleId)
	{
		base.RequestData["custom_battle_id"] = battleId;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CustomBattleRankingListModel obj = new CustomBattleRankingListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
