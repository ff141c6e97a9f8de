/*
 * Holds four API wrappers for PvP battles. Each stores a success handler and the failure handler
 * through RegisterCallback and turns the reply into a model or value in OnSucceed.
 * PvPBattleStartAPI does the most work: its Send copies the match setup into the request, adds
 * fields only for the battle types or options that need them, and merges the bonus ids valid now
 * with those valid when matching began. PvPBattleStatusAPI is built without a session and
 * overrides the retry interval to 5 seconds. PvPBattleLiveAPI passes on the live server address,
 * and ReversiCHCheckAPI only signals success.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

/// <summary>
/// 対戦開始API
/// </summary>
public class PvPBattleStartAPI : AppAPI
{
	/// <summary>
	/// This receives the parsed start model and stays null until RegisterCallback runs.
	/// </summary>
	private Action<AppAPI, ImmutablePvPBattleStartModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PvPBattleStartAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/pvpbattle/start";
		UseTransaction = true;
		MaxRetryCount = 0;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleStartModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(PvPReadyType pvpType, int boardId, int opponentId, int roomId, double matching_time_sec, int deck_no, int opponent_deck_no, int total_hp, int total_attack, int opponent_total_hp, int opponent_total_attack, bool opponent_is_npc, string npc_deck_token, string pvpEventBattleId, string owner_trial_deck_id, string opponent_trial_deck_id, ImmutableBonusListModel allBonusList, string class_match_season, string class_match_date, double asset_last_modified, string pvPGroup)
	{
		// pvp_type is sent as the enum member name produced by ToString, such as "CS".
		mRequestData["pvp_type"] = pvpType.ToString();
		mRequestData["board_type_id"].AsInt = boardId;
		mRequestData["opponent_user_id"].AsInt = opponentId;
		mRequestData["roomid"].AsInt = roomId;
		// Only these seven match types send matching_time_sec, and other types omit the key. The
		// same value is still used below for the bonus lookup whatever the type.
		if ((pvpType == PvPReadyType.FN) || (pvpType == PvPReadyType.CM) || (pvpType == PvPReadyType.CS)
			|| (pvpType == PvPReadyType.CP) || (pvpType == PvPReadyType.QU) || (pvpType == PvPReadyType.BW)
			|| (pvpType == PvPReadyType.CB)
		)
		{
			mRequestData["matching_time_sec"].AsDouble = matching_time_sec;
		}
		mRequestData["owner_total_hp"].AsInt = total_hp;
		mRequestData["owner_total_attack"].AsInt = total_attack;
		mRequestData["opponent_total_hp"].AsInt = opponent_total_hp;
		mRequestData["opponent_total_attack"].AsInt = opponent_total_attack;
		mRequestData["opponent_is_npc"].AsBool = opponent_is_npc;
		// The NPC deck token is sent only for NPC opponents, while opponent_is_npc itself is
		// always sent.
		if (opponent_is_npc)
		{
			mRequestData["npc_deck_token"] = npc_deck_token;
		}
		// A null id adds no event key. A non-null id for a type outside the four cases below falls
		// through the switch and is not sent.
		if (pvpEventBattleId != null)
		{
			switch (pvpType)
			{
				case PvPReadyType.CS:
					mRequestData["colosseum_id"] = pvpEventBattleId;
					break;
				case PvPReadyType.CP:
					mRequestData["cup_id"] = pvpEventBattleId;
					break;
				case PvPReadyType.BW:
					mRequestData["bwmatch_id"] = pvpEventBattleId;
					break;
				case PvPReadyType.CB:
					mRequestData["custom_battle_id"] = pvpEventBattleId;
					break;
			}
		}
		// A trial deck id, when given, replaces the deck number, so the request carries
		// owner_deck_no or owner_trial_deck_id but never both.
		if (owner_trial_deck_id == null)
		{
			mRequestData["owner_deck_no"].AsInt = deck_no;
		}
		else
		{
			mRequestData["owner_trial_deck_id"] = owner_trial_deck_id;
		}
		// The same either-or rule applies to the opponent's deck.
		if (opponent_trial_deck_id == null)
		{
			mRequestData["opponent_deck_no"].AsInt = opponent_deck_no;
		}
		else
		{
			mRequestData["opponent_trial_deck_id"] = opponent_trial_deck_id;
		}

		// The bonus key is always present and holds an empty array when allBonusList is null.
		mRequestData["bonus"] = GetBonusJSONArray(matching_time_sec, allBonusList);

		// ClassMatchSeason が有効な値だったら、request にくっつける
		if (!string.IsNullOrEmpty(class_match_season))
		{
			mRequestData["class_match_season"] = class_match_season;
		}
		// ClassMatchのリプレイの際はマッチさせた日も送る
		if (!string.IsNullOrEmpty(class_match_date))
		{
			mRequestData["class_match_date"] = class_match_date;
		}
		// This is sent every time, unlike the optional strings around it, which are skipped when
		// null or empty.
		mRequestData["asset_last_modified"].AsDouble = asset_last_modified;
		if (!string.IsNullOrEmpty(pvPGroup))
		{
			mRequestData["pvp_group"] = pvPGroup;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			var info = new ImmutablePvPBattleStartModel(data);
			mSucceedCallback(this, info);
		}
	}

	protected override void OnFailure(APIError error)
	{
		
	}

	// ============================================================
	/// <summary>
	/// ボーナスをJSONArrayにして返す
	/// </summary>
	private JSONArray GetBonusJSONArray(double matchingSeconds, ImmutableBonusListModel allBonusList)
	{
		var requestBonus = new JSONArray();
		if (allBonusList != null)
		{
			var oldList = allBonusList.CreateNewList(APIClock.Instance.Now); // 現在有効な全てのボーナスリスト
			// The earlier time is Now minus the matching seconds plus 60, scaled by 1000. For
			// matchingSeconds 30 that is Now minus 90000, and a matching time of 0 still looks
			// back 60000.
			var newTime = APIClock.Instance.Now - ((matchingSeconds + 60) * 1000);
			var newList = allBonusList.CreateNewList(newTime); // マッチを開始した時刻で有効なボーナスリスト
			var SendBonusModelList = new List<IBonus>();

			foreach (IBonus bonus in oldList)
			{
				SendBonusModelList.Add(bonus);
			}

			// Bonuses from the earlier list that are not already present are appended after the
			// current ones, so a bonus valid at both times is sent once. Contains relies on the
			// bonus type's equality.
			foreach (IBonus bonus in newList)
			{
				if (!SendBonusModelList.Contains(bonus))
				{
					SendBonusModelList.Add(bonus);
				}
			}
			SendBonusModelList.ForEach(bonus =>
			{
				// Bonus ids are sent as strings, not numbers.
				var sendId = bonus.Id.ToString();
				requestBonus.Add(sendId);
			});
		}

		return requestBonus;
	}
}

/// <summary>
/// 対戦ステータス取得
/// </summary>
public class PvPBattleStatusAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleStatusModel> mSucceedCallback;

	protected override double RetryIntervalSeconds{ get{ return 5.0; } }

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PvPBattleStatusAPI()
	{
		mPath = "/pvpbattle/status";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleStatusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			var info = new ImmutablePvPBattleStatusModel(data);
			mSucceedCallback(this, info);
		}
	}

	protected override void OnFailure(APIError error)
	{
		
	}
}

/// <summary>
/// ライブAPI
/// </summary>
public class PvPBattleLiveAPI : AppAPI
{
	private Action<AppAPI, string> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PvPBattleLiveAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/pvpbattle/live";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			// The live_server field is cast to a string and passed on unchanged, and no other
			// field of the reply is read.
			string liveServerUrl = (string) data["live_server"];
			mSucceedCallback(this, liveServerUrl);
		}
	}

	protected override void OnFailure(APIError error)
	{
		
	}
}

/// <summary>
/// リバーシch認知確認API
/// </summary>
public class ReversiCHCheckAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ReversiCHCheckAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/reversich/check";
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The reply body is ignored, and success is reported with the API object alone.
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError error)
	{
		
	}
}
