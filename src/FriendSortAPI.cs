/*
 * Saves the friend list sort order on the server and echoes the same order back through the
 * callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendSortAPI : AppAPI
{
	private Action<AppAPI, string> mSucceedCallback;
	/// <summary>
	/// Remembered from Send because OnSucceed reports this value rather than anything in the reply.
	/// A second Send before the first reply overwrites it.
	/// </summary>
	private string mSortOrder;

	public FriendSortAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/sort";
	}

	public void RegisterCallback(
		Action<AppAPI, string> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string sortOrder)
	{
		mSortOrder = sortOrder;
		mRequestData["friend_sort_order"] = mSortOrder;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback (this, mSortOrder);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
