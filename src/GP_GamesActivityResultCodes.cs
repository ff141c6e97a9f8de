/// <summary>
/// Lists some result codes for authentication from GPGS
/// </summary>
public enum GP_GamesActivityResultCodes
{
    /// <summary>
    /// No error
    /// </summary>
    RESULT_OK = -1,

    /// <summary>
    /// Action canceled
    /// </summary>
    RESULT_CANCELED = 0,

    /// <summary>
    /// First User
    /// </summary>
    RESULT_FIRST_USER = 0x1,

    /// <summary>
    /// Reconnection of the gpgs client required
    /// </summary>
    RESULT_RECONNECT_REQUIRED = 0x2711,

    /// <summary>
    /// Sign in failed
    /// </summary>
    RESULT_SIGN_IN_FAILED = 0x2712,

    /// <summary>
    /// License failed
    /// </summary>
    RESULT_LICENSE_FAILED = 0x2713,

    /// <summary>
    /// App misconfigured
    /// </summary>
    RESULT_APP_MISCONFIGURED = 0x2714,

    /// <summary>
    /// Left the game
    /// </summary>
    RESULT_LEFT_ROOM = 0x2715,

    /// <summary>
    /// Network error
    /// </summary>
    RESULT_NETWORK_FAILURE = 0x2716,

    /// <summary>
    /// Sending the request failed
    /// </summary>
    RESULT_SEND_REQUEST_FAILED = 0x2717,

    /// <summary>
    /// Invalid room
    /// </summary>
    RESULT_INVALID_ROOM = 0x2718,
}
