namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Kind of a message, from the server's "type".
    /// </summary>
    public enum AppMessageType
    {
        UNKNOWN,
        FRIEND_REQUEST,
        INFO_HELPER,
        INFO_INVITE,
        OPERATOR_ALL,
        OPERATOR_INDIVIDUAL,
        OTHERS,
    }
}
