/// <summary>
/// Defines the available quest states for Google Play Games.
/// </summary>
public enum GP_QuestState
{
    /// <summary>
    /// This quest isn't available in the game yet.
    /// </summary>
    STATE_UPCOMING = 1,

    /// <summary>
    /// The quest hasn't been started yet. It will transition
    /// to STATE_COMPLETED when the goal is met before the
    /// quest expires.
    /// </summary>
    STATE_OPEN = 2,

    /// <summary>
    /// The quest is currently running. It will transition
    /// to STATE_COMPLETED when the goal is met before the
    /// quest expires.
    /// </summary>
    STATE_ACCEPTED = 3,

    /// <summary>
    /// The quest is completed.
    /// </summary>
    STATE_COMPLETED = 4,

    /// <summary>
    /// The quest was not completed in time. It will NOT
    /// transition to STATE_COMPLETED if the goal is met
    /// later.
    /// </summary>
    STATE_EXPIRED = 5,

    /// <summary>
    /// This quest is in a failed state. This state is
    /// never returned by the server currently.
    /// </summary>
    STATE_FAILED = 6,
}
