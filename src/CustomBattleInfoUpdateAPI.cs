/*
 * Requests updated information for one custom battle by id and hands the response, wrapped in a
 * CustomBattleInfoUpdateModel, to the registered success callback. The constructor sets two
 * inherited flags before any send.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleInfoUpdateAPI : AppAPI
{
	private Action<AppAPI, CustomBattleInfoUpdateModel> mSucceedCallback;

	public CustomBattleInfoUpdateAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/infoupdate";
		mAllowedPlainText = true;
		mIgnoreAppAPIEvent = true;
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleInfoUpdateModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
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
		// The model is built only when a success callback is registered; otherwise the response is
		// dropped.
		if (mSucceedCallback != null)
		{
			CustomBattleInfoUpdateModel obj = new CustomBattleInfoUpdateModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
