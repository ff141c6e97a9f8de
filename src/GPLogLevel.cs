/// <summary>
/// Available log levels for additional log output to the console
/// </summary>
public enum GPLogLevel
{
    /// <summary>
    /// Implicit values 0 to 3 in rising severity, from VERBOSE lowest to ERROR highest.
    /// </summary>
    VERBOSE,
    INFO,
    WARNING,
    ERROR
}
