/*
 * Fetches recommended custom battles and returns them as a CustomBattleSearchListModel, the same
 * result type used by the id and detail searches. No request fields are added here; after
 * RegisterCallback the inherited parameterless Send starts the request.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleRecommendAPI : AppAPI
{
	private Action<AppAPI, CustomBattleSearchListModel> mSucceedCallback;

	public CustomBattleRecommendAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/recommend";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, CustomBattleSearchListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CustomBattleSearchListModel obj = new CustomBattleSearchListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
