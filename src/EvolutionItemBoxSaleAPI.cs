/*
 * Sells some quantity of one evolution item and reports the outcome as an EvoItemSaleResultModel.
 * Send builds the request body and OnSucceed converts the reply. Register the callback first, or
 * the reply is never parsed.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class EvolutionItemBoxSaleAPI : AppAPI
{
	private Action<AppAPI, EvoItemSaleResultModel> mSucceedCallback;

	public EvolutionItemBoxSaleAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/evoitembox/sale";
		UseTransaction = true;
	}
	
	public void RegisterCallback(
		Action<AppAPI, EvoItemSaleResultModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	/// <summary>
	/// 1種類のアイテムを売却する
	/// </summary>
	public void Send(string itemId, int count)
	{
		// The body holds an array of items, and each call puts exactly one entry in it. For
		// example, item "a" with count 3 gives evoitem = [{"evoitem_id":"a","sale_count":"3"}],
		// with the count sent as a string.
		var dataNode = new JSONClass();
		dataNode["evoitem_id"] = itemId;
		dataNode["sale_count"] = count.ToString();

		var itemsArray = new JSONArray();
		itemsArray.Add(dataNode);
		mRequestData["evoitem"] = itemsArray;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var model = new EvoItemSaleResultModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
