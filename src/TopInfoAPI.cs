/*
 * Fetches the top information from /top/info. RegisterCallback stores the handlers, and OnSucceed
 * parses the reply into a MutableTopInfoModel for the success handler. It adds no request fields
 * and relies on the inherited Send.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
/// <summary>
/// トップ情報の取得
/// </summary>
public class TopInfoAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, MutableTopInfoModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TopInfoAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/top/info";
	}
	
	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(
		Action<AppAPI, MutableTopInfoModel> succeedCallback
		, Action<AppAPI, APIError> failureCallback
		)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// A new model is built for each reply, and none at all when no handler is registered.
			var result = new MutableTopInfoModel(node);
			mSucceedCallback(this, result);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
