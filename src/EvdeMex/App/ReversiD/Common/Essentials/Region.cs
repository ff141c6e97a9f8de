/*
 * Flag set where BOTH (3) equals BLACK (1) | WHITE (2).
 */
using System;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    [Flags]
    public enum Region
    {
        UNKNOWN,
        BLACK,
        WHITE,
        BOTH
    }
}
