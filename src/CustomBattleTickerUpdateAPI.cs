/*
 * Fetches ticker entries for one custom battle and passes them to the success callback as a list
 * of ITicker.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class CustomBattleTickerUpdateAPI : AppAPI
{
	private Action<AppAPI, List<ITicker>> mSucceedCallback;

	public CustomBattleTickerUpdateAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/tickerupdate";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, List<ITicker>> succeedCallback, Action<AppAPI, APIError> failureCallback)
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
			// Each element of the "ticker" array becomes one TickerModel, in array order. An empty
			// array yields an empty list, and nothing is built when no success callback is set.
			List<ITicker> list = new List<ITicker>();
			foreach (JSONNode item in node["ticker"].AsArray)
			{
				list.Add(new TickerModel(item));
			}
			mSucceedCallback(this, list);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
