/*
 * Evolution kinds: normal, combat, or both together.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum EvolutionType
    {
        UNKNOWN,
        NORMAL,
        COMBAT, // 闘魂
        BOTH, // 全て
    };
}
