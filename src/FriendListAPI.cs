/*
 * Fetches the friend list, parses it into a FriendListModel and passes that model to the
 * registered callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendListAPI : AppAPI
{
	private Action<AppAPI, FriendListModel> mSucceedCallback;

	public FriendListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/list";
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
			var model = new FriendListModel(node);
			// Only this list is marked as friends. FriendRequestListAPI builds the same model type
			// without this call.
			model.ChangeIsFriend(true);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
