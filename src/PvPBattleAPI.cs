/*
 * Client-side wrappers for the PvP battle server endpoints. Each class derives from AppAPI and
 * sets its endpoint in mPath in the constructor, along with flags such as mIsMathingAPI. Most
 * classes have a Send overload that fills mRequestData and then calls the inherited parameterless
 * Send(). When a response reaches OnSucceed, the class turns the JSONNode into a model (opponent,
 * opponent list, deck, battle result or start model) and passes it to the success callback stored
 * by RegisterCallback. RegisterCallback must be called before the request goes out: every
 * OnSucceed here does nothing when no success callback is stored. The Leave classes also offer a
 * static Send that builds a one-off instance with no callbacks.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using PvPs = EvdeMex.App.ReversiD.PvPs;

/// <summary>
/// Requests a cup match with a chosen deck. On success it hands the caller an opponent model, or
/// null, together with the response's ticket string.
/// </summary>
public class PvPBattleCupAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

	/// <summary>
	/// mPath and mIsMathingAPI are set here, before any Send, so the base class has them when the
	/// request is built.
	/// </summary>
	public PvPBattleCupAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/cup";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		// The success callback is kept in this class. The failure callback goes into
		// mFailureCallback, a field inherited from AppAPI that every class in this file except
		// PvPBattleRecoveryAPI fills the same way.
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string cupId, string ticket, int deckNo) {
		// deck_no is written through SimpleJSON's AsInt setter, whereas PvPBattleDeckAPI assigns
		// deckNo.ToString() to the same key name.
		mRequestData["cup_id"] = cupId;
		mRequestData["deck_no"].AsInt = deckNo;
		// A null ticket leaves the key out of the request entirely instead of sending a value for
		// it.
		if(ticket != null) mRequestData["ticket"] = ticket;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// opponent stays null unless the response carries a user_id value. The callback therefore
		// gets null whenever the server answered without an opponent, and it still receives the
		// ticket in that case.
		PvPBattleOpponentModel opponent = null;
		if(AppModel.ValidateJSONValue(node, "user_id")) opponent = new PvPBattleOpponentModel(node);
		// 成功コールバックコール
		mSucceedCallback(this, opponent, (string)node["ticket"]);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleCupLeaveAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// Leaves the cup matching identified by a ticket. Its request holds only that ticket.
	/// </summary>
	public PvPBattleCupLeaveAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/cupleave";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// ロビーから離脱しないでアプリを閉じた時用
	public static void Send(ImmutableSessionModel session, string ticket) {
		// The helper sends without registering callbacks, so OnSucceed returns early and the
		// response is dropped. A null ticket creates no instance at all.
		if(ticket == null) return;
		PvPBattleCupLeaveAPI api = new PvPBattleCupLeaveAPI(session);
		api.Send(ticket);
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket) {
		// With no ticket there is nothing to send, so the method returns before touching
		// mRequestData or making a request.
		if(ticket == null) return;
		mRequestData["ticket"] = ticket;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleCustomBattleAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

	/// <summary>
	/// Works like PvPBattleCupAPI, but the match is keyed by custom_battle_id instead of cup_id.
	/// The response is handled in the same way.
	/// </summary>
	public PvPBattleCustomBattleAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/custombattle";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string battleId, string ticket, int deckNo) {
		// The keys written here mirror the cup request: battle id, deck_no through AsInt, and
		// ticket only when it is non-null.
		mRequestData["custom_battle_id"] = battleId;
		mRequestData["deck_no"].AsInt = deckNo;
		if(ticket != null) mRequestData["ticket"] = ticket;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		PvPBattleOpponentModel opponent = null;
		// As in the cup request, a response without user_id yields a null opponent, and the ticket
		// is still passed on.
		if(AppModel.ValidateJSONValue(node, "user_id")) opponent = new PvPBattleOpponentModel(node);
		// 成功コールバックコール
		mSucceedCallback(this, opponent, (string)node["ticket"]);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleCustomBattleLeaveAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// The custom-battle counterpart of PvPBattleCupLeaveAPI. It sends only the ticket to its own
	/// path.
	/// </summary>
	public PvPBattleCustomBattleLeaveAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/custombattleleave";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// ロビーから離脱しないでアプリを閉じた時用
	public static void Send(ImmutableSessionModel session, string ticket) {
		// This static helper sends with no callbacks registered. It does nothing for a null
		// ticket.
		if(ticket == null) return;
		PvPBattleCustomBattleLeaveAPI api = new PvPBattleCustomBattleLeaveAPI(session);
		api.Send(ticket);
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket) {
		// A null ticket ends the call early without sending a request.
		if(ticket == null) return;
		mRequestData["ticket"] = ticket;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleDeckAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	// 保存しておく
	private DeckType mDeckType;

	/// <summary>
	/// Fetches one of the player's decks. This class does not set mIsMathingAPI, unlike the
	/// matching and leave requests in this file.
	/// </summary>
	public PvPBattleDeckAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/deck";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(int deckNo, DeckType deckType) {
		// deckType is kept in a field because OnSucceed runs later, and it needs the type to build
		// the CardDeckModel from the response.
		mDeckType = deckType;
		// Here deck_no is sent as the decimal string of deckNo.
		mRequestData["deck_no"] = deckNo.ToString();
		// Only CUP and CLASS_MATCH add a deck_type key; every other type sends none. For example,
		// DeckType.CLASS_MATCH becomes "CLASS_MATCH" and then "class_match".
		if(deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH) {
			mRequestData["deck_type"] = deckType.ToString().ToLowerInvariant();
		}
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// カードボックスを取得
		CardBoxModel boxModel = new CardBoxModel(node["card"].AsArray);
		// デッキモデルを取得（サーバー側はカードデータを持っていない）
		CardDeckModel deckModel = new CardDeckModel(mDeckType, node, boxModel);
		// 成功コールバックコール
		mSucceedCallback(this, deckModel);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleFriendAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentListModel> mSucceedCallback;

	/// <summary>
	/// Fetches the friend list as opponents. There is no Send overload, so callers use the
	/// inherited parameterless Send() with no extra request keys.
	/// </summary>
	public PvPBattleFriendAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/friend";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// マッチング相手が必要とする情報のみ選別
		PvPBattleOpponentListModel opponentList = new PvPBattleOpponentListModel(node);
		// The list built from this response gets ChangeIsFriends(true). PvPBattleNearSearchAPI
		// builds the same model type without this call.
		opponentList.ChangeIsFriends(true);
		// 成功コールバックコール
		mSucceedCallback(this, opponentList);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleGameRecordAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// Uploads a battle record for a battle number. Its constructor sets more base flags than any
	/// other class in this file.
	/// </summary>
	public PvPBattleGameRecordAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/gamerecord";

		// マッチングAPIとして定義
		mIsMathingAPI = true;

		// URLを使うので処理が異なる
		mAllowedPlainText = true;
		// This is the only class here that sets mAllowedPlainText, mAllowedRequestPlainText and
		// mIgnoreAppAPIEvent. PvPBattleRegistAPI sets mIgnoreAppVersionUpdate as well.
		mAllowedRequestPlainText = true;
		mIgnoreAppAPIEvent = true;
		mIgnoreAppVersionUpdate = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string pvpBattleNo, string recordJSON) {
		// recordJSON is stored as a single string value, not parsed into nested nodes, so the
		// record travels as text inside the request.
		mRequestData["pvp_battle_no"] = pvpBattleNo;
		mRequestData["record"] = recordJSON;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleNearSearchAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentListModel> mSucceedCallback;

	/// <summary>
	/// Searches for nearby opponents by location and returns them as a PvPBattleOpponentListModel.
	/// </summary>
	public PvPBattleNearSearchAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/nearsearch";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket, double latitude, double longitude, string pvpGroup) {
		// ticket and pvpGroup are optional and are left out when null. lat and lon are always
		// written.
		if(ticket != null) mRequestData["ticket"] = ticket;
		if(pvpGroup != null) mRequestData["pvp_group"] = pvpGroup;
		mRequestData["lat"].AsDouble = latitude;
		mRequestData["lon"].AsDouble = longitude;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// Unlike the friend request, this list is passed on without any change to its friend flag.
		PvPBattleOpponentListModel opponentList = new PvPBattleOpponentListModel(node);
		// 成功コールバックコール
		mSucceedCallback(this, opponentList);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleNearSearchLeaveAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// Leaves the nearby search. The request carries the ticket and, when present, the pvp group.
	/// </summary>
	public PvPBattleNearSearchLeaveAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/nearsearchleave";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// ロビーから離脱しないでアプリを閉じた時用
	public static void Send(ImmutableSessionModel session, string ticket, string pvpGroup) {
		// The static helper sends with no callbacks registered and does nothing when the ticket is
		// null. pvpGroup may be null.
		if(ticket == null) return;
		PvPBattleNearSearchLeaveAPI api = new PvPBattleNearSearchLeaveAPI(session);
		api.Send(ticket, pvpGroup);
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket, string pvpGroup) {
		// The ticket is required and a null ends the call early. pvp_group is added only when it
		// is non-null.
		if(ticket == null) return;
		mRequestData["ticket"] = ticket;
		if(pvpGroup != null) mRequestData["pvp_group"] = pvpGroup;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleOpponentAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentModel> mSucceedCallback;

	/// <summary>
	/// Looks up one opponent, either by user_id together with an NPC flag or by user_uqid alone.
	/// </summary>
	public PvPBattleOpponentAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/opponent";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string userId, bool isOpponentNPC) {
		// This form writes user_id and opponent_is_npc. SendWithUserUqId writes only user_uqid, so
		// a request carries one form's keys or the other's.
		mRequestData["user_id"] = userId;
		mRequestData["opponent_is_npc"].AsBool = isOpponentNPC;
		// リクエストを送信
		Send();
	}

	// リクエストを送信
	public void SendWithUserUqId(string userUqId) {
		// This lookup by user_uqid sends no NPC flag.
		mRequestData["user_uqid"] = userUqId;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// マッチング相手が必要とする情報のみ選別
		PvPBattleOpponentModel opponent = new PvPBattleOpponentModel(node);
		// 成功コールバックコール
		mSucceedCallback(this, opponent);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleOpponentDeckAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	// 保存しておく
	private DeckType mDeckType;

	/// <summary>
	/// Fetches an opponent's deck. Like PvPBattleDeckAPI, it parses the response with the deck type
	/// it saved.
	/// </summary>
	public PvPBattleOpponentDeckAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/opponentdeck";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string opponentUserId, int opponentDeckNo = 0, DeckType deckType = DeckType.NORMAL) {
		// The deck type is saved for OnSucceed. With the default arguments it is DeckType.NORMAL.
		mDeckType = deckType;
		// opponentUserId must not be null, because calling ToString on a null reference throws
		// before anything is sent.
		mRequestData["opponent_user_id"] = opponentUserId.ToString();
		// A deck number of 0 or less leaves opponent_deck_no out of the request. For example,
		// Send("u") sends only opponent_user_id, since NORMAL also adds no deck_type.
		if(opponentDeckNo > 0) {
			mRequestData["opponent_deck_no"] = opponentDeckNo.ToString();
		}
		// Only CUP and CLASS_MATCH send deck_type, lowercased from the enum name, as in
		// PvPBattleDeckAPI.
		if(deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH) {
			mRequestData["deck_type"] = deckType.ToString().ToLowerInvariant();
		}
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// カードボックスを取得
		CardBoxModel boxModel = new CardBoxModel(node["card"].AsArray);
		// デッキモデルを取得（サーバー側はカードデータを持っていない）
		CardDeckModel deckModel = new CardDeckModel(mDeckType, node, boxModel);
		// 成功コールバックコール
		mSucceedCallback(this, deckModel);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleOpponentTrialDeckAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, CardDeckModel> mSucceedCallback;

	/// <summary>
	/// Fetches an opponent's trial deck. OnSucceed always builds the model as DeckType.TRIAL_DECK
	/// and, unlike the other deck requests, builds no CardBoxModel from a card array.
	/// </summary>
	public PvPBattleOpponentTrialDeckAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/opponenttrialdeck";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string opponentUserId, string opponentTrialDeckId) {
		// opponentUserId must be non-null for the ToString call. The trial deck id is assigned as
		// given.
		mRequestData["opponent_user_id"] = opponentUserId.ToString();
		mRequestData["opponent_trial_deck_id"] = opponentTrialDeckId;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// デッキモデルを取得（サーバー側はカードデータを持っていない）
		CardDeckModel deckModel = new CardDeckModel(DeckType.TRIAL_DECK, node);
		// 成功コールバックコール
		mSucceedCallback(this, deckModel);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattlePenaltyCheckAPI : AppAPI {
	// 成功したらコールバック
	private Action<AppAPI, JSONNode> mSucceedCallback;

	/// <summary>
	/// Checks the penalty state. There is no Send overload, and on success the raw response node
	/// goes straight to the caller without being parsed into a model.
	/// </summary>
	public PvPBattlePenaltyCheckAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/penaltycheck";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// 成功したら
	protected override void OnSucceed(JSONNode node) {
		// 成功したらコールバックを返しておく
		if(mSucceedCallback != null) mSucceedCallback(this, node);
	}

	// 失敗したら
	protected override void OnFailure(APIError error) {
	}

} // class

// APIコール
public class PvPBattlePenaltyExpiateAPI : AppAPI {
	// 成功したらコールバック
	private Action<AppAPI, string, ImmutableBattleResultModel> mSucceedCallback;

	/// <summary>
	/// Clears a penalty. On success the caller gets the response's result string together with a
	/// battle result model built from the same response.
	/// </summary>
	public PvPBattlePenaltyExpiateAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/penaltyexpiate";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, string, ImmutableBattleResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// 成功したら
	protected override void OnSucceed(JSONNode data) {
		// 成功したらコールバックを返しておく
		if(mSucceedCallback != null) {
			// The model is built only when a callback is registered, and it reads the whole
			// response node, not just the result field.
			ImmutableBattleResultModel model = new ImmutableBattleResultModel(data);
			mSucceedCallback(this, (string)data["result"], model);
		}
	}

	// 失敗したら
	protected override void OnFailure(APIError error) {
	}

} // class

// APIコール
public class PvPBattleProblemReportAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// Reports a problem for a given battle number, using a problem id as the caller passes it.
	/// </summary>
	public PvPBattleProblemReportAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/problemreport";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string pvpBattleNo, string problemId) {
		// Both values are written as strings, exactly as received.
		mRequestData["pvp_battle_no"] = pvpBattleNo;
		mRequestData["problem_id"] = problemId;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleQuickSearchAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, PvPBattleOpponentModel, string> mSucceedCallback;

	/// <summary>
	/// Quick matching with a deck. Like the cup request, it returns an opponent or null along with
	/// a ticket.
	/// </summary>
	public PvPBattleQuickSearchAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/quicksearch";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, PvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket, ICardDeck deck) {
		// deck must be non-null, since its properties are read. A trial deck id takes precedence:
		// when TrialDeckId is set, deck_no is never sent, and only a deck without one sends its No
		// as a string.
		if(ticket != null) mRequestData["ticket"] = ticket;
		if(deck.TrialDeckId != null) {
			mRequestData["trial_deck_id"] = deck.TrialDeckId;
		}else {
			mRequestData["deck_no"] = deck.No.ToString();
		}
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// A response without user_id gives the callback a null opponent, and the ticket is still
		// passed on.
		PvPBattleOpponentModel opponent = null;
		if(AppModel.ValidateJSONValue(node, "user_id")) opponent = new PvPBattleOpponentModel(node);
		// 成功コールバックコール
		mSucceedCallback(this, opponent, (string)node["ticket"]);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// APIコール
public class PvPBattleQuickSearchLeaveAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI> mSucceedCallback;

	/// <summary>
	/// Leaves quick matching using the ticket. It has the same null handling as the other leave
	/// requests.
	/// </summary>
	public PvPBattleQuickSearchLeaveAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/quicksearchleave";

		// マッチングAPIとして定義
		mIsMathingAPI = true;
	}

	// ロビーから離脱しないでアプリを閉じた時用
	public static void Send(ImmutableSessionModel session, string ticket) {
		// This static helper sends with no callbacks registered. It does nothing for a null
		// ticket.
		if(ticket == null) return;
		PvPBattleQuickSearchLeaveAPI api = new PvPBattleQuickSearchLeaveAPI(session);
		api.Send(ticket);
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string ticket) {
		// A null ticket returns before any request data is written.
		if(ticket == null) return;
		mRequestData["ticket"] = ticket;
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode node) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// 成功コールバックコール
		mSucceedCallback(this);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}

// PvPの中断復帰会
public class PvPBattleRecoveryAPI : AppAPI {

	// 成功
	private Action<ImmutablePvPBattleStartModel> _success;

	// 失敗
	private Action<APIError> _error;

	// コンストラクタ
	public PvPBattleRecoveryAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/recovery";
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<ImmutablePvPBattleStartModel> succeedCallback, Action<APIError> failureCallback) {
		// This class keeps both callbacks in its own fields, and neither takes the AppAPI
		// instance. Its OnFailure forwards the error to _error, whereas the other classes store
		// the failure callback in mFailureCallback and leave OnFailure empty.
		_success = succeedCallback;
		_error = failureCallback;
	}

	// PvPリクエストを送信
	public void Send(string owner_user_id, string opponent_user_id) {

		// オーナーID
		mRequestData["owner_user_id"]	  = owner_user_id;

		// 対戦相手ID
		mRequestData["opponent_user_id"]  = opponent_user_id;

		// リクエストを送信
		Send();

	}

	// 成功時のレスポンス
	protected override void OnSucceed(JSONNode node) {

		// コールバックの存在チェック
		if(_success == null) return;

		// 成功コールバックコール
		_success(new ImmutablePvPBattleStartModel(node));

	}

	// 失敗時のレスポンス
	protected override void OnFailure(APIError error) {

		// コールバックの存在チェック
		if(_error == null) return;

		// 失敗コールバックコール
		_error(error);
	}
}

// APIコール
public class PvPBattleRegistAPI : AppAPI {
	// リザルト画面用成功コールバック
	private Action<AppAPI, ImmutableBattleResultModel> mSucceedCallback;

	/// <summary>
	/// Registers the outcome of a PvP battle and returns the resulting battle result model.
	/// </summary>
	public PvPBattleRegistAPI(ImmutableSessionModel session) : base(session) {
		// バトルAPIの定義
		mPath = "/pvpbattle/regist";

		// This flag is shared only with PvPBattleGameRecordAPI in this file.
		mIgnoreAppVersionUpdate = true;
	}

	// リザルト画面用APIのリクエストを登録
	public void RegisterCallback(Action<AppAPI, ImmutableBattleResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// リクエストを送信
	public void Send(string battleNo, BattleResult result, bool useAuto, int player_hp_remain, int opponent_hp_remain, int reversalCount, bool isNPCPenalty, bool? opponent_disconnect,BattleKPIDTO dto) {
		// A null dto is replaced with a BattleKPIDTO built from null, so the InjectDataAsJson call
		// before sending always has an object to call.
		dto = dto ?? new BattleKPIDTO(null); //nullの場合は空データ作る
		mRequestData["pvp_battle_no"] = battleNo;
		// WIN and CLEAR map to "win", and LOSE and GIVEUP map to "lose". Any other BattleResult
		// value writes no result key.
		switch(result) {
			case BattleResult.WIN:
			case BattleResult.CLEAR:
				mRequestData["result"] = "win";
				break;
			case BattleResult.LOSE:
			case BattleResult.GIVEUP:
				mRequestData["result"] = "lose";
				break;
		}
		mRequestData["use_auto"].AsBool = useAuto;
		// The HP values are sent from the host's point of view. For example, a non-host with
		// player 30 and opponent 10 sends owner_hp_remain 10 and opponent_hp_remain 30, while a
		// host sends them unswapped.
		mRequestData["owner_hp_remain"].AsInt = PvPs.PvP.Instance.IsHost ? player_hp_remain : opponent_hp_remain;
		mRequestData["opponent_hp_remain"].AsInt = PvPs.PvP.Instance.IsHost ? opponent_hp_remain : player_hp_remain;
		mRequestData["reversed_times"].AsInt = reversalCount;
		mRequestData["declare_penalty"].AsBool = isNPCPenalty;
		// A null opponent_disconnect leaves the key out. Only true or false is ever sent.
		if(opponent_disconnect != null) mRequestData["opponent_disconnect"].AsBool = (bool)opponent_disconnect;
		// The DTO writes its fields into the same mRequestData after the battle keys. This must
		// happen before Send, or those fields would be missing from the request.
		dto.InjectDataAsJson(mRequestData);
		// リクエストを送信
		Send();
	}

	// 成功時のレスポンス
	protected override void OnSucceed (JSONNode data) {
		// コールバックの存在チェック
		if(mSucceedCallback == null) return;
		// The result model is built from the whole response, and only when a success callback is
		// registered.
		ImmutableBattleResultModel model = new ImmutableBattleResultModel(data);
		// 成功コールバックコール
		mSucceedCallback(this, model);
	}

	// 失敗時のレスポンス
	protected override void OnFailure (APIError error) {
	}
}
