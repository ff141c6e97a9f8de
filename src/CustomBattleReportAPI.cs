/*
 * Fetches the list of custom battle reports and passes it to the success callback as a
 * CustomBattleReportListModel. No request fields are added, so the inherited parameterless Send is
 * used once callbacks are registered.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleReportAPI : AppAPI
{
	private Action<AppAPI, CustomBattleReportListModel> mSucceedCallback;

	public CustomBattleReportAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/report";
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleReportListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CustomBattleReportListModel obj = new CustomBattleReportListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
