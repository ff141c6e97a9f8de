/*
 * What an extension applies to: skill, combo, staff or piece.
 */
namespace EvdeMex.App.ReversiD.Common
{
    public enum ExtentionTarget
    {
        UNKNOWN,
        SKILL,
        COMBO,
        STAFF,
        PIECE,
    }
}
