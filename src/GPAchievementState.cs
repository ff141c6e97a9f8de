/// <summary>
/// Defines the possible Google Play Games Achievement states
/// </summary>
public enum GPAchievementState
{
    /// <summary>
    /// The achievement is unlocked.
    /// </summary>
    STATE_UNLOCKED = 0,

    /// <summary>
    /// The achievement is revealed (not unlocked).
    /// </summary>
    STATE_REVEALED = 1,

    /// <summary>
    /// The achievement is hidden (not unlocked).
    /// </summary>
    STATE_HIDDEN = 2
}
