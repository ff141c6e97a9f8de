/*
 * Maps error code strings to user-facing messages. The static constructor fills a dictionary once,
 * before first use. The GetMessage overload that takes a SakashoError looks up its ErrorCode
 * through the string overload and then appends the code and the response code. Codes that are not
 * registered, and codes mapped on purpose to SYSTEM_ERROR_MESSAGE, both yield that shared message.
 */
using System.Collections.Generic;
using System.Linq;

public static class SakashoErrorTable
{
    /// <summary>
    /// The dictionary must exist before Register fills it, and it can only be assigned here because
    /// the field is static readonly.
    /// </summary>
    static SakashoErrorTable()
    {
        mTable = new Dictionary<string, string>();
        Register();
    }

    /// <summary>
    /// エラーコードからメッセージを取得する
    /// </summary>
    /// <returns>The message.</returns>
    public static string GetMessage(SakashoError error)
    {
        // エラーメッセージ 
        var message = GetMessage(error.ErrorCode);

        // Appends the code after a blank line and the response code in brackets. For example, the
        // code NETWORK_ERROR with a response code of 0 ends with "\n\nNETWORK_ERROR\n[0]".
        message += "\n\n" + error.ErrorCode;
        message += "\n[" + error.ResponseCode + "]";

        return message;
    }

    /// <summary>
    /// エラーコードからメッセージを返却する
    /// </summary>
    /// <returns>The message.</returns>
    public static string GetMessage(string errorCode)
    {
        // Keys match exactly and are case-sensitive. A null errorCode makes the Dictionary lookup
        // throw ArgumentNullException instead of falling back.
        if (mTable.ContainsKey(errorCode))
        {
            return mTable[errorCode];
        }
        else
        {
            // Any code that Register did not list gets the shared system message.
            return SYSTEM_ERROR_MESSAGE;
        }
    }

    /// <summary>
    /// 登録
    /// </summary>
    private static void Register()
    {
        // 購入関連 //
        mTable["REQUEST_TRANSACTION_NOT_ALLOWED"] = SYSTEM_ERROR_MESSAGE; // 購入処理不可
        // Indexer assignment overwrites, so listing a code twice keeps the last message and never
        // throws.
        mTable["SESSION_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;               // セッション失効
        mTable["CANNOT_MAKE_PAYMENTS"] = "購入に失敗しました。設定を確認してからもう一度お試しください。"; // 購入
        mTable["PLAYER_AGE_UNKNOWN"] = "年齢が不明です。";                                              // 購入
        mTable["CURRENCY_ID_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;           // 購入
        mTable["IAB_APP_PUBLIC_KEY_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;    // 購入
        mTable["PLATFORM_PRODUCT_ID_NOT_REGISTERED"] = "購入できません。"; // 購入
        mTable["PRODUCT_NOT_FOUND"] = "現在、購入いただくことはできません。"; // 購入
        mTable["TRANSACTION_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;           // 購入
        mTable["EXCEEDED_PRODUCT_QUANTITY_LIMIT"] = "これ以上購入できません。"; // 購入
        mTable["INSUFFICIENT_CURRENCY_QUANTITY"] = "購入できません。";      // 購入
        mTable["INSUFFICIENT_LOTS"] = SYSTEM_ERROR_MESSAGE;               // 購入
        mTable["LOT_REST_COUNT_NOT_ENOUGH"] = SYSTEM_ERROR_MESSAGE;       // 購入
        mTable["MONTHLY_TOTAL_AMOUNT_OVER"] = "月内の年齢課金制限を超えて購入しようとしました。";// 購入
        mTable["PRODUCT_REST_QUANTITY_NOT_ENOUGH"] = "これ以上購入できません。";                // 購入
        mTable["PRODUCT_TRANSACTION_EXISTS"] = "購入に失敗しました。";                          // 購入
        mTable["TRANSACTION_INVALID"] = SYSTEM_ERROR_MESSAGE;                                  // 購入
        mTable["INTERNAL_SERVER_ERROR"] = SYSTEM_ERROR_MESSAGE;                                // 購入
        mTable["STORE_SERVER_ERROR"] = "購入の手続きに失敗しました。";                             // 購入
        // This text and the NETWORK_ERROR text match the default in WebExceptionMessage, so errors
        // from either path show the same network message.
        mTable["INTERNAL_CLIENT_ERROR"] = "通信發生錯誤\n請確認網路環境，若網路環境正常，請稍後再試。";   // 購入
        mTable["ILLEGAL_ARGUMENT"] = SYSTEM_ERROR_MESSAGE;                                           // 購入
        mTable["NETWORK_ERROR"] = "通信發生錯誤\n請確認網路環境，若網路環境正常，請稍後再試。";       // 購入
        mTable["UNSUPPORTED_API_CALLED"] = SYSTEM_ERROR_MESSAGE;    // 購入

        // 購入処理フロー中エラー //
        mTable["ANOTHER_PROCESS_IN_PROGRESS"] = "エラーが発生しました。アプリを再起動してください。"; // 購入
        // These codes come from the purchase flow itself; each one maps to its own message rather
        // than the system fallback.
        mTable["PURCHASING_FAILED"] = "購入に失敗しました。";           // 購入
        mTable["PURCHASING_CANCELLED"] = "購入がキャンセルされました。";  // 購入
        mTable["PURCHASING_DEFERRED"] = "購入できませんでした。";        // 購入
    }

    /// <summary>
    /// テスト処理
    /// </summary>
    private static void Test()
    {
        mTable.Keys.ToList().ForEach(key => {
        });
    }

    /// <summary>
    /// Used both as the value for many registered codes and as the fallback for unknown ones, so
    /// changing it changes every one of those cases.
    /// </summary>
    private const string SYSTEM_ERROR_MESSAGE = "エラーが発生しました。\nしばらくしてからもう一度お試しください。";

    /// <summary>
    /// Read-only after the static constructor runs.
    /// </summary>
    private static readonly Dictionary<string, string> mTable;
}
