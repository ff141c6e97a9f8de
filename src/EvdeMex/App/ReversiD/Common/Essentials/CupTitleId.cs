/*
 * Cup titles, numbered from LEGEND at 1 to AMATEUR at 6.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum CupTitleId
    {
        UNKNOWN,
        LEGEND,
        SUPERSTAR,
        CHARISMA,
        VETERAN,
        ROOKIE,
        AMATEUR
    }
}
