/// <summary>
/// Team of the black-and-white match: B or W as the server names them, BLACK or WHITE for the winning side.
/// </summary>
public enum BWMatchTeam
{
    UNKNOWN,
    B,
    W,
    BLACK,
    WHITE,
    NOTHING,
}
