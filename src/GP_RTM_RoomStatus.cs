/// <summary>
/// Enum containing availiable room states/statuses
/// </summary>
public enum GP_RTM_RoomStatus
{
    /// <summary>
    /// Room status: Default room variant
    /// </summary>
    ROOM_VARIANT_DEFAULT = -1,

    /// <summary>
    /// Room status: Matchmaking invitation, waiting for participants
    /// </summary>
    ROOM_STATUS_INVITING = 0,

    /// <summary>
    /// Room status: Automatch in progress, matchmaking participants
    /// </summary>
    ROOM_STATUS_AUTO_MATCHING = 1,

    /// <summary>
    /// Room status: Connecting to room
    /// </summary>
    ROOM_STATUS_CONNECTING = 2,

    /// <summary>
    /// Room status: Room ready, game is playing
    /// </summary>
    ROOM_STATUS_ACTIVE = 3
}
