/// <summary>
/// Defines in which state a Multiplayer Match currently is.
/// Matches are mainly created and identified by their id on Google Play Game Services.
/// </summary>
public enum GP_TBM_MatchStatus
{
    /// <summary>
    /// The match status is: Auto-Matching
    /// This state refers to matches which are waiting for other participants to join.
    /// </summary>
    MATCH_STATUS_AUTO_MATCHING = 0,

    /// <summary>
    /// The match status is: Active
    /// This state refers to an ongoing game of a match.
    /// </summary>
    MATCH_STATUS_ACTIVE = 1,

    /// <summary>
    /// The match status is: Complete
    /// This state refers to a successfully completed match, where all participants have participated in.
    /// </summary>
    MATCH_STATUS_COMPLETE = 2,

    /// <summary>
    /// The match status is: Expired
    /// This state refers to a failed game of a match, which will not take any further turns.
    /// </summary>
    MATCH_STATUS_EXPIRED = 3,

    /// <summary>
    /// The match status is: Canceled
    /// This state refers to a match, which got canceled for no specific reason.
    /// This can be caused when the match is created with no second participant.
    /// </summary>
    MATCH_STATUS_CANCELED = 4
}
