/*
 * A battle rule that only reports whether any rule is set.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface IBattleRule
    {
        bool HasRule { get; }
    }
}
