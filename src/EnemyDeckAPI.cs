/*
 * Requests the opponent's deck for a battle: the battle environment writes the request fields
 * itself, and the success callback receives the raw response node unparsed. Callbacks are
 * registered through RegisterCallback2 before Send.
 */
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

public class EnemyDeckAPI : AppAPI
{
	private Action<AppAPI, JSONNode> mSucceedCallback;

	public EnemyDeckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/enemydeck";
		mAllowedPlainText = true;
	}

	public void RegisterCallback2(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(IBattleEnv battleEnv)
	{
		battleEnv.Inject_EnemyDeckAPI_In(base.RequestData);
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, node);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
