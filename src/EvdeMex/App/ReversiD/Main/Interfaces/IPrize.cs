/*
 * A prize with a level and a maximum level, a reset time, and empty and disabled flags.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IPrize
    {
        bool IsDisabled { get; }
        bool IsEmpty { get; }
        int Level { get; }
        int MaxLevel { get; }
        double ResetTime { get; }
    }
}
