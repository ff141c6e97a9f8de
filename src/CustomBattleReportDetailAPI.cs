/*
 * Fetches the report of a single custom battle, identified by id, and delivers it as a
 * CustomBattleReportModel. Send(battleId) fills "custom_battle_id" before the inherited Send runs,
 * and the model is built only when a success callback is set.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleReportDetailAPI : AppAPI
{
	private Action<AppAPI, CustomBattleReportModel> mSucceedCallback;

	public CustomBattleReportDetailAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/reportdetail";
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleReportModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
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
			CustomBattleReportModel obj = new CustomBattleReportModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
