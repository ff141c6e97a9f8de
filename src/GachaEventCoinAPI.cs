/*
 * Runs a gacha paid with event coins and returns an ImmutableGachaResultModel. The result is built
 * from both the gacha given to Send and the reply. Send stores that gacha, so Send must run on the
 * same instance before OnSucceed.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class GachaEventCoinAPI : AppAPI
{
	private Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
	private ImmutableGachaModel mGacha;

	public GachaEventCoinAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/gacha/eventcoin";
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
		// The event coin id comes from the gacha model, so it must be set on that model before
		// Send.
		mRequestData["event_coin_id"] = gacha.EventCoinId;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// Parsing and the callback run inside the Parse enumerator started here, not directly
			// in OnSucceed.
			UnityUtils.StartCoroutine(Parse(node));
		}
	}

	protected override void OnFailure(APIError error)
	{
	}

	/// <summary>
	/// Builds the result and invokes the callback, then yields once. The callback's presence was
	/// already checked in OnSucceed before this was started.
	/// </summary>
	private System.Collections.IEnumerator Parse(SimpleJSON.JSONNode node)
	{
		var result = new ImmutableGachaResultModel(mGacha, node);
		mSucceedCallback(this, result);
		yield return null;
	}
}
