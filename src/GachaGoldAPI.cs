/*
 * Runs a gacha paid with gold a given number of times. It returns an ImmutableGachaResultModel
 * that combines the gacha passed to Send with the reply. Unlike GachaEventCoinAPI, it sends no
 * event coin id and builds the result directly in OnSucceed.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class GachaGoldAPI : AppAPI
{
	private Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
	/// <summary>
	/// Set by Send and read in OnSucceed, so a second Send before the first reply changes which
	/// gacha the result is built with.
	/// </summary>
	private ImmutableGachaModel mGacha;

	public GachaGoldAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/gacha/gold";
		UseTransaction = true;
	}

	public void RegisterCallback(
		Action<AppAPI, ImmutableGachaResultModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(ImmutableGachaModel gacha, int times)
	{
		mGacha = gacha;

		mRequestData["gacha_id"] = gacha.Id;
		mRequestData["times"].AsInt= times;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var result = new ImmutableGachaResultModel(mGacha, node);
			mSucceedCallback(this, result);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
