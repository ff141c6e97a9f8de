using UnityEngine;

/// <summary>
/// タイトルサーバーとのやり取りに使用するステータス値の変換クラス
/// </summary>
public class APIStatusHelper {
	/// <summary>
	/// 文字列のステータスを列挙型に変換
	/// </summary>
	public static APIStatus ConvertStatus(string status) {
		// Server statuses use dots, enum names use underscores and upper case, so
		// "errors.session.expired" becomes ERRORS_SESSION_EXPIRED. A null status throws here,
		// before the try block.
		string statusReplace = status.Replace(".", "_").ToUpper();
		APIStatus ret = APIStatus.UNREGISTER_ERROR;
		// Any text with no matching enum name, such as a status added on the server later, falls
		// back to UNREGISTER_ERROR instead of throwing.
		try {
			ret = (APIStatus)System.Enum.Parse(typeof(APIStatus), statusReplace);
		} catch(System.Exception) {
		}
		return ret;
	}

	/// <summary>
	/// エラーメッセージを取得
	/// </summary>
	public static string GetAPIErrorMessage(APIStatus status) {
		// Message text lives in APIStatusInfoTable; this helper keeps no messages of its own.
		return APIStatusInfoTable.GetMessage(status);
	}

	/// <summary>
	/// Sakashoエラーメッセージ
	/// </summary>
	public static string GetSakashoErrorMessage(SakashoError error) {
		return SakashoErrorTable.GetMessage(error);
	}

	/// <summary>
	/// WebExceptionメッセージを取得
	/// </summary>
	public static string GetWebExceptionMessage(System.Net.WebException exception) {
		return WebExceptionMessage.Get(exception);
	}

	/// <summary>
	/// リクエストが成功か？
	/// </summary>
	public static bool IsSuccess(APIStatus status) {
		return (status == APIStatus.SUCCESS);
	}

	/// <summary>
	/// システムエラーか？
	/// </summary>
	public static bool IsSystemError(APIStatus status) {
		// Which statuses count as system errors is decided by APIStatusInfoTable, not by a fixed
		// list here.
		return APIStatusInfoTable.IsSystemError(status);
	}

	/// <summary>
	/// アカウントBANがか？
	/// </summary>
	public static bool IsAccountBan(APIStatus status) {
		return (status == APIStatus.ERRORS_GENERATESESSION_INVALIDUSER);
	}

	/// <summary>
	/// サカショー連携のトークンが期限切れか？
	/// </summary>
	public static bool IsSakashoTokenExpired(APIStatus status) {
		return (status == APIStatus.ERRORS_SAKASHOPLAYERTOKEN_EXPIRED);
	}

	/// <summary>
	/// セッションがタイムアウトしたか？
	/// </summary>
	public static bool IsSessionExpire(APIStatus status) {
		return (status == APIStatus.ERRORS_SESSION_EXPIRED);
	}

	/// <summary>
	/// セッションが無効になっているか？
	/// </summary>
	public static bool IsSessionInvalid(APIStatus status) {
		return (status == APIStatus.ERRORS_SESSION_INVALID);
	}

	/// <summary>
	/// 他のユーザーでログインしているか？
	/// </summary>
	public static bool IsOtherSession(APIStatus status) {
		return (status == APIStatus.ERRORS_GENERATESESSION_EXISTSOTHERSESSION);
	}

	/// <summary>
	/// PlayerIDが不一致か
	/// </summary>
	public static bool IsMismatchPlayerId(APIStatus status) {
		// OTHERID counts both here and in IsSakashoTokenOtherId, so callers that need to tell the
		// two apart must test IsSakashoTokenOtherId first.
		return (status == APIStatus.MISMATCH_PLAYERID || status == APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID);
	}

	/// <summary>
	/// PlayerIDが不一致（サカショーに存在したため）
	/// </summary>
	public static bool IsSakashoTokenOtherId(APIStatus status) {
		return (status == APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID);
	}

	/// <summary>
	/// メンテナンス中か？
	/// </summary>
	public static bool IsMaintanance(APIStatus status) {
		return (status == APIStatus.ERRORS_MAINTENANCE);
	}

	/// <summary>
	/// 購入のレシート情報が既に使われていた場合
	/// </summary>
	public static bool IsPurchaseReceiptAlready(APIStatus status) {
		return (status == APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED);
	}

	/// <summary>
	/// 購入のレシート情報が無効か
	/// </summary>
	public static bool IsPurchaseReceiptInvalid(APIStatus status) {
		// RECEIPTALREADYUSED also counts as invalid here, so IsPurchaseReceiptAlready is the
		// narrower test and must be checked first if it needs its own handling.
		return (status == APIStatus.ERRORS_PURCHASE_NOSUCHPRODUCTID ||
		        status == APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED ||
		        status == APIStatus.ERRORS_PURCHASE_RECEIPTCHECKFAILURE ||
				status == APIStatus.ERRORS_PURCHASE_ALREADYCANCELLED
		        );
	}

	/// <summary>
	/// SNS連携済みか？
	/// </summary>
	public static bool IsSNSAlreadyLinked(SNSType snsType, APIStatus status) {
		switch(snsType) {
			case SNSType.FACEBOOK: return (status == APIStatus.ERRORS_MEMBER_FACEBOOKALREADYLINKED);
			case SNSType.TWITTER : return (status == APIStatus.ERRORS_MEMBER_TWITTERALREADYLINKED);
			case SNSType.LINE    : return (status == APIStatus.ERRORS_MEMBER_LINEALREADYLINKED);
		}
		// SNS types not listed above count as already linked, so callers treat an unknown type as
		// the linked case.
		return true;
	}

	/// <summary>
	/// SNSへのリンクが必要か？
	/// </summary>
	public static bool IsRequireSNSLogin(SNSType snsType, APIStatus status) {
		switch(snsType) {
			case SNSType.FACEBOOK: return (status == APIStatus.ERRORS_MEMBER_FACEBOOKLINK);
			case SNSType.TWITTER : return (status == APIStatus.ERRORS_MEMBER_TWITTERLINK);
			case SNSType.LINE    : return (status == APIStatus.ERRORS_MEMBER_LINELINK);
		}
		// SNS types not listed above count as needing a login, for every status.
		return true;
	}

	/// <summary>
	/// 購入をキャンセルしたかどうか
	/// </summary>
	public static bool IsPurchaseCanceled(SakashoError error) {
		// Cancellation is told apart by the Sakasho error code text, not by an APIStatus value.
		return (error.ErrorCode == "PURCHASING_CANCELLED");
	}

	/// <summary>
	/// 終了しているガチャか
	/// </summary>
	public static bool IsExpiredGacha(APIStatus status) {
		return (status == APIStatus.ERRORS_GACHA_EXPIRED);
	}

	/// <summary>
	/// 購入情報がSync出来ないか
	/// </summary>
	public static bool IsImpossiblePurchaseSync(APIStatus status) {
		return (status == APIStatus.ERRORS_PURCHASE_ALREADYSYNC ||
			status == APIStatus.ERRORS_PURCHASE_REACHLIMITSALETIMES
		);
	}

	/// <summary>
	/// スケジュールが変更され、エラーが出たためデッキ保存時のエラーをキャンセルできるか
	/// </summary>
	public static bool IsSetDeckCancelableError(APIStatus status) {
		// Both statuses come from a schedule change during a deck save, which is why the save
		// error may be cancelled rather than shown as a failure.
		return (status == APIStatus.ERRORS_DECK_CUPOUTOFSCHEDULE ||	// カップ戦に設定されていたが、期間終了により対象のカップ戦が変更
                status == APIStatus.ERRORS_DECK_INVALIDNAME			// 保存タイミングで編成名が変更できない期間になり、名前の変更に失敗
				);
	}
}

/// <summary>
/// ステータス情報
/// </summary>
public class APIStatusInfo {
	/// <summary>
	/// Type defaults to NORMAL, so only entries that need another type have to pass one.
	/// </summary>
	public APIStatusInfo(APIStatus status, string message, APIStatusType type = APIStatusType.NORMAL) {
		this.Status  = status;
		this.Type    = type;
		this.Message = message;
	}

	/// <summary>
	/// ステータス
	/// </summary>
	public APIStatus Status { get; private set; }

	/// <summary>
	/// タイプ
	/// </summary>
	public APIStatusType Type { get; private set; }

	/// <summary>
	/// メッセージ
	/// </summary>
	public string Message { get; private set; }

	/// <summary>
	/// 内容を取得
	/// </summary>
	public override string ToString() {
		return string.Format("Status:{0}, Message:{1}, Type:{2}", this.Status, this.Message, this.Type);
	}
}
