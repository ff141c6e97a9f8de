/*
 * Tests whether every bit of one enum value is set in another value of the same enum type,
 * comparing both as unsigned 64-bit numbers. A zero flag always matches, and values of different
 * enum types throw.
 */
using System;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class EnumExtensions
    {
        public static bool HasFlag(this Enum self, Enum flag)
        {
            if (self.GetType() != flag.GetType())
            {
                throw new System.ArgumentException("flag の型が、現在のインスタンスの型と異なっています。");
            }

            var s = System.Convert.ToUInt64(self);
            var c = System.Convert.ToUInt64(flag);

            return (s & c) == c;
        }
    }
}
