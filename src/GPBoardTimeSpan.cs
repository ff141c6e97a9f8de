/// <summary>
/// Defines the possible Google Play Games Leaderboard time spans
/// </summary>
public enum GPBoardTimeSpan
{
    /// <summary>
    /// Listed in reverse numeric order: ALL_TIME is 2, WEEK is 1, TODAY is 0.
    /// </summary>
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}
