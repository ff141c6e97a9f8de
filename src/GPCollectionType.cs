/// <summary>
/// Defines the available leaderboard collection types.
/// </summary>
public enum GPCollectionType
{
    /// <summary>
    /// Collection type containing all available leaderboard scores.
    /// </summary>
    GLOBAL = 0,

    /// <summary>
    /// The collection contains the scores of all friends only.
    /// </summary>
    FRIENDS = 1,
}
