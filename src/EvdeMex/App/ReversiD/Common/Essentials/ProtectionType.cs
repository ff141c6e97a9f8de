/*
 * Flag set: BOTH (3) equals ATK | SKILL, DRAGON_SCALE is 4, and ITEM is an alias of ATK.
 */
using System;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    [Flags]
    public enum ProtectionType
    {
        UNKNOWN,
        ATK,
        SKILL,
        BOTH,
        DRAGON_SCALE,
        NONE = UNKNOWN,
        ITEM = ATK,
    }
}
