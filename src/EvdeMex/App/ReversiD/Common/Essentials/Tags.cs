/*
 * Tag names as enum values; BOARD_PARTICLE is the only one.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum Tags
    {
        BOARD_PARTICLE,
    }
}
