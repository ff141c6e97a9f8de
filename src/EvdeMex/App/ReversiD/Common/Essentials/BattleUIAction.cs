/*
 * Battle UI reactions: damage strengths, effect kinds, HP thresholds at 50 and 25, and character
 * motions such as talking or nodding.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum BattleUIAction
    {
        NONE,
        DAMAGE_WEAK,
        DAMAGE_NORMAL,
        DAMAGE_HEAVY,
        EFFECT_DECREASE,
        EFFECT_INCREASE,
        EFFECT_RECOVERY,
        EFFECT_POISON,
        HP50,
        HP25,
        WIN,
        DIE,
        TALK,
        DOWN,
        SHOCKED,
        NOD,
        WAGGLE,
        RECOVERY
    }
}
