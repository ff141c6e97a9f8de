// Stand-in for the Sakasho payment/player SDK (not its code): SakashoError, SakashoPayment, SakashoBirthday,
// SakashoGameServerLinkage and SakashoProductCriteria as the game calls them. There is no store and no Sakasho
// session: the store answers unpaid (no product listed, nothing purchasing, nothing to recover) and the player
// token is refused with SESSION_NOT_FOUND. A test may set what the store answers through the *Response
// properties of SakashoPayment; nothing here makes a key or token pass.
// Each call answers at once, through the callback it was given.
using System;

namespace SakashoAPI
{
    // The callbacks every Sakasho call takes: the answer as JSON text, or the error.
    public delegate void OnSuccess(string data);
    public delegate void OnError(SakashoError error);
}

public class SakashoError
{
    public SakashoError(string errorCode, int responseCode, string errorDetailJSON = null)
    {
        ErrorCode = errorCode;
        ResponseCode = responseCode;
        ErrorDetailJSON = errorDetailJSON;
    }

    // The SDK's error name, e.g. "SESSION_NOT_FOUND".
    public string ErrorCode { get; private set; }

    // The HTTP status of the answer (0 when none came).
    public int ResponseCode { get; private set; }

    // Details of the error as JSON text, or null.
    public string ErrorDetailJSON { get; private set; }

    public override string ToString()
    {
        return string.Format("[SakashoError: ErrorCode={0}, ResponseCode={1}, ErrorDetailJSON={2}]", ErrorCode, ResponseCode, ErrorDetailJSON);
    }
}

// Which products GetProducts lists.
public class SakashoProductCriteria
{
    public SakashoProductCriteria(int platform)
    {
        Platform = platform;
    }

    public int Platform { get; private set; }
    public int Label { get; set; }
    public int ProductType { get; set; }
}

public static class SakashoPayment
{
    // No products on sale.
    public const string NoProducts = "{\"products\":[],\"next_page\":0}";
    // No purchase under way.
    public const string NotPurchasing = "{\"purchasing\":[]}";
    // Nothing restored, no error.
    public const string NothingToRecover = "{\"success\":[],\"error\":[]}";

    public static string ProductsResponse = NoProducts;
    public static string PurchasingStatusResponse = NotPurchasing;
    public static string RecoverResponse = NothingToRecover;

    public static void GetProducts(SakashoProductCriteria criteria, int page, int ipp, SakashoAPI.OnSuccess onSuccess, SakashoAPI.OnError onError)
    {
        onSuccess(ProductsResponse);
    }

    public static void GetPurchasingStatus(SakashoAPI.OnSuccess onSuccess, SakashoAPI.OnError onError)
    {
        onSuccess(PurchasingStatusResponse);
    }

    public static void Recover(SakashoAPI.OnSuccess onSuccess, SakashoAPI.OnError onError)
    {
        onSuccess(RecoverResponse);
    }
}

public static class SakashoBirthday
{
    // The player's birth year and month, used by the store for its age limits (no store here: accepted).
    public static void SetBirthday(int year, int month, SakashoAPI.OnSuccess onSuccess, SakashoAPI.OnError onError)
    {
        onSuccess("{}");
    }
}

public static class SakashoGameServerLinkage
{
    // No Sakasho session exists here, so no player token is given.
    public static void GetLinkagePlayerToken(SakashoAPI.OnSuccess onSuccess, SakashoAPI.OnError onError)
    {
        onError(new SakashoError("SESSION_NOT_FOUND", 401));
    }
}
