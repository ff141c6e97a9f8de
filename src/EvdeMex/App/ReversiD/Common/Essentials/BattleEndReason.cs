/*
 * Reasons a battle ended, from HP running out to giving up.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum BattleEndReason
    {
        UNKNOWN,
        EMPTY_HP,
        COMPLETE_OCCUPATION,
        HP_DIFF,
        PIECES_DIFF,
        HAS_INITIATIVE,
        GIVEUP,
    }
}
