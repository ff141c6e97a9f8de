/*
 * Asks the server to start the custom battle with the given id and, on success, calls the
 * registered callback with only the API object. The response body is not read, and OnFailure does
 * nothing here.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

public class CustomBattleStartAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;

	public CustomBattleStartAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/start";
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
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
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
