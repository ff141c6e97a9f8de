/*
 * Looks up a custom battle by its id and returns the result as a CustomBattleSearchListModel, the
 * same list type the recommend and detail searches return. Send(battleId) fills "custom_battle_id"
 * and then calls the inherited Send.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleSearchIdAPI : AppAPI
{
	private Action<AppAPI, CustomBattleSearchListModel> mSucceedCallback;

	public CustomBattleSearchIdAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/searchid";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleSearchListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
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
			CustomBattleSearchListModel obj = new CustomBattleSearchListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
