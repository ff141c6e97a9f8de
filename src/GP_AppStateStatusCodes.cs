/// <summary>
/// These contain error statuses for the Google Play Games Cloud Save.
/// The most have a corresponding HTTP status code (4xx/5xx)..
/// </summary>
public enum GP_AppStateStatusCodes
{
    /// <summary>
    /// Status code for no error.
    /// </summary>
    STATUS_OK = 0x0,

    /// <summary>
    /// Status code for an internal error.
    /// </summary>
    STATUS_INTERNAL_ERROR = 0x1,

    /// <summary>
    /// Status code for requiring reconnection.
    /// </summary>
    STATUS_CLIENT_RECONNECT_REQUIRED = 0x2,
    
    /// <summary>
    /// Status code for an network error with stale data.
    /// </summary>
    STATUS_NETWORK_ERROR_STALE_DATA = 0x3,
        
    /// <summary>
    /// Status code for an network error with no old state.
    /// </summary>
    STATUS_NETWORK_ERROR_NO_DATA = 0x4,
        
    /// <summary>
    /// Status code for an network error with deferred operation.
    /// </summary>
    STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 0x5,

    /// <summary>
    /// Status code for an network error with failed operation.
    /// </summary>
    STATUS_NETWORK_ERROR_OPERATION_FAILED = 0x6,

    /// <summary>
    /// Status code for developer error.
    /// </summary>
    STATUS_DEVELOPER_ERROR = 0x7,

    /// <summary>
    /// Status code for interruption.
    /// </summary>
    STATUS_INTERRUPTED = 0xe,

    /// <summary>
    /// Status code for timeout.
    /// </summary>
    STATUS_TIMEOUT = 0xf,

    /// <summary>
    /// Status code for writing out of data version.
    /// </summary>
    STATUS_WRITE_OUT_OF_DATE_VERSION = 0x7D0,

    /// <summary>
    /// Status code for writing size exceeded.
    /// </summary>
    STATUS_WRITE_SIZE_EXCEEDED = 0x7D1,

    /// <summary>
    /// Status code for state key not found.
    /// </summary>
    STATUS_STATE_KEY_NOT_FOUND = 0x7D2,

    /// <summary>
    /// Status code for state key limit exceeded.
    /// </summary>
    STATUS_STATE_KEY_LIMIT_EXCEEDED = 0x7D3,
}
