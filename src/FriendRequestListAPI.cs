/*
 * Fetches pending friend requests and parses them with the same FriendListModel type that
 * FriendListAPI uses.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendRequestListAPI : AppAPI
{
	private Action<AppAPI, FriendListModel> mSucceedCallback;

	public FriendRequestListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/requestlist";
	}

	public void RegisterCallback(
		Action<AppAPI, FriendListModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// Copies the "request" entry under the "friend" key of the reply node itself, which
			// changes that node, before FriendListModel is built from it.
			node["friend"] = node["request"];
			var model = new FriendListModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
