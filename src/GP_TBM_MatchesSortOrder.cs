/// <summary>
/// Both orders list active matches first, then completed ones. They differ only in how active
/// matches are ordered.
/// </summary>
public enum GP_TBM_MatchesSortOrder
{
    /// <summary>   
    /// Show currently active matches at the beginning, ordered by its most recent invitation time.
    /// Followed by completed matches.
    /// </summary>
    SORT_ORDER_MOST_RECENT_FIRST = 0,

    /// <summary>
    /// Show currently active matches ordered by its social aggregation priority (YOUR TURN > THEIR TURN).
    /// Followed by completed matches.
    /// </summary>
    SORT_ORDER_SOCIAL_AGGREGATION = 1
}
