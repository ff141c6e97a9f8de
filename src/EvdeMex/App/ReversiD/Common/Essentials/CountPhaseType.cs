/*
 * Count phases: after a flip has been applied, or at the start of a turn.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum CountPhaseType
    {
        UNKNOWN,
        AFTER_FLIPPED, //反映後
        TURN_START, //ターン開始
    }
}
