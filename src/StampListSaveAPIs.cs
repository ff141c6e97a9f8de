/*
 * Loads and saves stamp sets. StampListAPI turns the reply into a StampSetModel. StampSaveAPI lays
 * each stamp of a given set into a grid of SetCount[0] sets by SetCount[1] slots and sends it as
 * stamp_set. Only after the server accepts it does it write the new positions into the model and
 * return that same model.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

/// <summary>
/// スタンプ一覧取得
/// </summary>
public class StampListAPI : AppAPI
{
	private Action<AppAPI, StampSetModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StampListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/stamp/list";
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, StampSetModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	//! パースが終了した時に実行
	// ============================================================
	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			StampSetModel stampSetModel = new StampSetModel(node);
			mSucceedCallback(this, stampSetModel);
		}
	}
	
	protected override void OnFailure(APIError error)
	{
	}
}

/// <summary>
/// スタンプ保存
/// </summary>
public class StampSaveAPI : AppAPI
{
	private Action<AppAPI, StampSetModel> mSucceedCallback;
	/// <summary>
	/// This is kept from Send until OnSucceed, which updates and returns this instance rather than
	/// a model built from the reply.
	/// </summary>
	private StampSetModel mStampSet;
	/// <summary>
	/// This may be null, in which case each stamp's own SetIndex decides its slot.
	/// </summary>
	private Dictionary<StampModel, int[]> mOrderedIndexes;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StampSaveAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/stamp/save";
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, StampSetModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}
	
	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(StampSetModel stampset, Dictionary<StampModel, int[]> orderedIndexes)
	{
		mStampSet = stampset;
		mOrderedIndexes = orderedIndexes;

		// あらかじめスタンプ数分の領域を確保し、idの配列を作る
		string[,] tmpArray = new string[mStampSet.SetCount[0], mStampSet.SetCount[1]];
		for (int i = 0, n = mStampSet.StampList.Count; i < n; i++)
		{
			StampModel stamp = mStampSet.StampList[i];
			int[] index = null;
			// A stamp's entry in orderedIndexes overrides its SetIndex, and a stamp with neither
			// is left out of the grid. If two stamps map to the same slot, the later one in
			// StampList wins.
			if (mOrderedIndexes == null || !mOrderedIndexes.TryGetValue(stamp, out index))
			{
				index = stamp.SetIndex;
			}

			if (index != null)
			{
				// 設定する
				tmpArray[index[0], index[1]] = stamp.Id;
			}
		}

		// stampSetの並びでJSONを作る
		JSONArray setArray = new JSONArray();
		for (int i = 0; i < mStampSet.SetCount[0]; i++)
		{
			JSONClass item = new JSONClass();
			// set_no is 1-based, so a stamp with index {1, 2} in a 2 by 3 grid ends up third in
			// the set_no 2 entry.
			item["set_no"].AsInt = i + 1;
			JSONArray stampIdArray = new JSONArray();
			for (int j = 0; j < mStampSet.SetCount[1]; j++)
			{
				// Empty slots are sent as empty strings so every set has exactly SetCount[1] ids.
				string stampId = tmpArray[i, j] ?? string.Empty;
				stampIdArray.Add(stampId);
			}
			item["stamp_id"] = stampIdArray;
			setArray.Add(item);
		}
		mRequestData["stamp_set"] = setArray;


		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		// Positions are committed to the model only on success, so a failed save does not touch
		// the set's indexes here.
		mStampSet.UpdateStampSetIndexes(mOrderedIndexes);

		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStampSet);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
