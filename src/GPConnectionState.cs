/// <summary>
/// Defines the availiable connection states
/// </summary>
public enum GPConnectionState
{
    /// <summary>
    /// The API is unconfigured, and needs initialization.
    /// </summary>
    STATE_UNCONFIGURED = 0,

    /// <summary>
    /// The API is configured, and the connection is NOT established
    /// </summary>
    STATE_DISCONNECTED = 1,

    /// <summary>
    /// The API is configured, and the connection is being established
    /// </summary>
    STATE_CONNECTING = 2,

    /// <summary>
    /// The API is configured, and the connection is established
    /// </summary>
    STATE_CONNECTED = 3
}
