/*
 * Lists the styles an alert button can take; the first member is the default.
 */
namespace EvdeMex.App.ReversiD.Alerts
{
    public enum AlertButtonStyle
    {
        UNKONWN,
        DARK_BROWN_1,
        DARK_BROWN_2,
        DARK_BROWN_3,
        LIGHT_BROWN_1,
        LIGHT_BROWN_2,
        LIGHT_BROWN_3,
    }
}
