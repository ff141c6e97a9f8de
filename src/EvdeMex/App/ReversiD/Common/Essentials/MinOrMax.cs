/*
 * Picks a minimum or a maximum, with NONE as the default 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum MinOrMax
    {
        NONE,
        MIN,
        MAX
    };
}
