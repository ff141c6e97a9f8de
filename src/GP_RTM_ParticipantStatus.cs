/// <summary>
/// Enum containing availiable participant statuses
/// </summary>
public enum GP_RTM_ParticipantStatus
{

    /// <summary>
    /// Participant status: Not invited yet
    /// </summary>
    STATUS_NOT_INVITED_YET = 0,

    /// <summary>
    /// Participant status: Invited
    /// </summary>
    STATUS_INVITED = 1,

    /// <summary>
    /// Participant status: Joined
    /// </summary>
    STATUS_JOINED = 2,

    /// <summary>
    /// Participant status: Declined
    /// </summary>
    STATUS_DECLINED = 3,

    /// <summary>
    /// Participant status: Left the game
    /// </summary>
    STATUS_LEFT = 4,

    /// <summary>
    /// Participant status: Finished the game
    /// </summary>
    STATUS_FINISHED = 5,

    /// <summary>
    /// Participant status: Unresponsive
    /// </summary>
    STATUS_UNRESPONSIVE = 6
}
