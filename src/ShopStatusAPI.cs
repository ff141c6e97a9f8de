/*
 * Fetches the shop status. The constructor sets the /shop/status path and allows plain text,
 * RegisterCallback stores the handlers, and OnSucceed parses the reply into a ShopStatusModel for
 * the success handler. No Send overload exists, so callers use the inherited one.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// ショップステータスAPI
/// </summary>
public class ShopStatusAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, ShopStatusModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ShopStatusAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/shop/status";
		mAllowedPlainText = true;
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopStatusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// Nothing is parsed when no success handler is registered.
		if (mSucceedCallback != null)
		{
			ShopStatusModel shopStatusModel = new ShopStatusModel(node);
			mSucceedCallback(this, shopStatusModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
