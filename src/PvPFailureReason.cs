/// <summary>
/// PvP failure causes start at 1, so API_ERROR ends at 5.
/// </summary>
public enum PvPFailureReason
{
    UNKNOWN = 1,
    TIMEOUT,
    REJECTED,
    EXIT_OPPONENT,
    API_ERROR,
}
