/*
 * Removes a friend by user id. It reports which user was removed, together with a before/after
 * model read from the reply's "curr_friend" entry.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

public class FriendDeleteAPI : AppAPI
{
	/// <summary>
	/// Kept from Send because the id is not read back from the reply. OnSucceed passes this stored
	/// value to the callback, so one instance only tracks its most recent Send.
	/// </summary>
	private ulong mUserId;
	private Action<AppAPI, ulong, ImmutableBeforeAfterModel<int>> mSucceedCallback;

	public FriendDeleteAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/delete";
	}

	public void RegisterCallback(
		Action<AppAPI, ulong, ImmutableBeforeAfterModel<int>> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(ulong userId)
	{
		mUserId = userId;

		mRequestData["user_id"] = mUserId.ToString();

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var beforeAfter = new ImmutableBeforeAfterModel<int>(node, "curr_friend", 0);
			mSucceedCallback(this, mUserId, beforeAfter);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
