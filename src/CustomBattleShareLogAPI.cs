/*
 * Posts a share-log entry to "/custombattle/sharelog", sending the caller's "from" value
 * unchanged, and calls the success callback with only the API object because the response is not
 * read. The constructor sets an inherited flag before the path.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

public class CustomBattleShareLogAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;

	public CustomBattleShareLogAPI(ImmutableSessionModel session) : base(session)
	{
		mIgnoreAppAPIEvent = true;
		mPath = "/custombattle/sharelog";
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string from)
	{
		base.RequestData["from"] = from;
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
