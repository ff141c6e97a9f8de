using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public static class SkillDefExtensions
    {
        /// <summary>
        /// A deadly poison levels up each turn its owner survives (state 9C).
        /// </summary>
        public static bool IsDeadlyPoison(this ISkillDef def)
        {
            return def != null && def.Effect != null && def.Effect.Contains("DeadlyPoison");
        }

        /// <summary>
        /// A watcher of a clock skill (its life time or its bomb count).
        /// </summary>
        public static bool IsClockWatcher(this ISkillDef def)
        {
            return def != null && def.Effect != null && def.Effect.Contains("Watcher");
        }
    }
}
