/*
 * Wraps six reverse coin shop endpoints: three purchases (cards, event goods and evolution items)
 * and three matching lists. Every class stores its handlers in RegisterCallback. When a success
 * handler exists, each builds a model from the reply in OnSucceed and passes it on with the API
 * object. The purchase classes set UseTransaction and mIgnoreAppVersionUpdate and add a Send that
 * fills the request before calling the base Send. The list classes set mAllowedPlainText and rely
 * on the inherited Send. All three purchases report a ShopBuyResultModel, so callers can handle
 * their results alike.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

/// <summary>
/// リバースコインショッピングカード購入API
/// </summary>
public class ReverseCoinShopBuyCardAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, ShopBuyResultModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopBuyCardAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/buycard";
		UseTransaction = true;
		// mIgnoreAppVersionUpdate is set on the purchase classes and on none of the list classes
		// in this file.
		mIgnoreAppVersionUpdate = true;
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		// A later call replaces both handlers, and only the latest pair is used.
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(int goodsId, int count)
	{
		// The card array always has exactly one entry of goods_id and buy_count, for example
		// [{goods_id:12, buy_count:3}] for goodsId 12 and count 3.
		JSONArray cardArray = new JSONArray();
		JSONClass card = new JSONClass();
		card["goods_id"].AsInt = goodsId;
		card["buy_count"].AsInt = count;
		cardArray.Add(card);
		// The key is card here and evoitem in the evolution item purchase, though each entry has
		// the same shape.
		mRequestData["card"] = cardArray;

		base.Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The model is built only when a handler is registered, so an unhandled reply is never
			// parsed.
			ShopBuyResultModel shopBuyResultModel = new ShopBuyResultModel(node);
			mSucceedCallback(this, shopBuyResultModel);
		}
	}

	/// <summary>
	/// No failure handling is added in this class, and mFailureCallback is only stored here.
	/// </summary>
	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// リバーコインショッピング（イベント枠）購入API
/// </summary>
public class ReverseCoinShopBuyEventAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, ShopBuyResultModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopBuyEventAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/buyevent";
		UseTransaction = true;
		mIgnoreAppVersionUpdate = true;
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		// OnSucceed reads the handler field when the reply arrives, so a handler replaced between
		// Send and the reply is the one that receives it.
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(int goodsId, int count)
	{
		// The goods id goes in as a flat integer under event_goods_id, with no item array, unlike
		// the card and evolution item purchases.
		mRequestData["event_goods_id"].AsInt = goodsId;

		base.Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The event purchase reply uses the same ShopBuyResultModel as the card and evolution
			// item purchases.
			ShopBuyResultModel shopBuyResultModel = new ShopBuyResultModel(node);
			mSucceedCallback(this, shopBuyResultModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// リバースコインショッピング（進化素材枠）購入API
/// </summary>
public class ReverseCoinShopBuyEvoItemAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, ShopBuyResultModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopBuyEvoItemAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/buyevoitem";
		UseTransaction = true;
		mIgnoreAppVersionUpdate = true;
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(int goodsId, int count)
	{
		JSONArray evoItemArray = new JSONArray();
		JSONClass evoItem = new JSONClass();
		evoItem["goods_id"].AsInt = goodsId;
		evoItem["buy_count"].AsInt = count;
		evoItemArray.Add(evoItem);
		// This uses the same single-entry shape as the card purchase, under the request key
		// evoitem instead of card.
		mRequestData["evoitem"] = evoItemArray;

		base.Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ShopBuyResultModel shopBuyResultModel = new ShopBuyResultModel(node);
			mSucceedCallback(this, shopBuyResultModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// リバースコインショッピングカード一覧API
/// </summary>
public class ReverseCoinShopCardListAPI : AppAPI
{
	/// <summary>
	/// This stays null until RegisterCallback, and OnSucceed checks it before parsing.
	/// </summary>
	private Action<AppAPI, ShopItemCardListModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopCardListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/cardlist";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopItemCardListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// This builds the same model type as the battle coin card list, distinguished only by
			// ShopType.REVERSE_COIN.
			ShopItemCardListModel shopItemCardListModel = new ShopItemCardListModel(ShopType.REVERSE_COIN, node);
			mSucceedCallback(this, shopItemCardListModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// リバースコインショッピング（イベント枠）リストAPI
/// </summary>
public class ReverseCoinShopEventListAPI : AppAPI
{
	private Action<AppAPI, ShopItemEventListModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopEventListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/eventlist";
		// The list endpoints set mAllowedPlainText and no transaction flag, while the purchases do
		// the reverse.
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopItemEventListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// Event goods use their own ShopItemEventListModel, which takes no ShopType argument.
			ShopItemEventListModel shopItemEventListModel = new ShopItemEventListModel(node);
			mSucceedCallback(this, shopItemEventListModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// リバースコインショッピング（進化素材枠）リストAPI
/// </summary>
public class ReverseCoinShopEvoItemListAPI : AppAPI
{
	private Action<AppAPI, EvoItemListModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReverseCoinShopEvoItemListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversecoinshop/evoitemlist";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, EvoItemListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// This is skipped entirely when no handler is registered, as in every class here.
		if (mSucceedCallback != null)
		{
			EvoItemListModel evoItemListModel = new EvoItemListModel(node);
			mSucceedCallback(this, evoItemListModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
