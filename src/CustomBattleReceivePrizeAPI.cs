/*
 * Claims a custom battle prize through "/custombattle/receiveprize" and delivers the reply as a
 * CustomBattleReceivePrizeModel. The class adds no request fields and has no Send of its own, so
 * callers register callbacks and then use the inherited parameterless Send.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleReceivePrizeAPI : AppAPI
{
	private Action<AppAPI, CustomBattleReceivePrizeModel> mSucceedCallback;

	public CustomBattleReceivePrizeAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/receiveprize";
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleReceivePrizeModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CustomBattleReceivePrizeModel obj = new CustomBattleReceivePrizeModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
