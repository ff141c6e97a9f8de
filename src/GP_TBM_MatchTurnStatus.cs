/// <summary>
/// Currently participationing user in a match.
/// </summary>
public enum GP_TBM_MatchTurnStatus
{
    /// <summary>
    /// Match turn status: Invited
    /// </summary>
    MATCH_TURN_STATUS_INVITED = 0,

    /// <summary>
    /// Match turn status: My turn
    /// </summary>
    MATCH_TURN_STATUS_MY_TURN = 1,

    /// <summary>
    /// Match turn status: Their turn
    /// </summary>
    MATCH_TURN_STATUS_THEIR_TURN = 2,

    /// <summary>
    /// Match turn status: Turn completed
    /// </summary>
    MATCH_TURN_STATUS_COMPLETE = 3
}
