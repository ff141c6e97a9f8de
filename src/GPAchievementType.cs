/// <summary>
/// Defines the possible Google Play Games Achievement types
/// </summary>
public enum GPAchievementType
{
    /// <summary>
    /// The achievement is a standard achievement.
    /// Standard achievements can only be unlocked.
    /// </summary>
    TYPE_STANDARD = 0,

    /// <summary>
    /// The achievement is an incremental achievement.
    /// Unlocking the achievement requires a number
    /// of steps that must be acomplished by the player.
    /// </summary>
    TYPE_INCREMENTAL = 1
}
