/*
 * Character helpers: a byte-to-hex lookup table, ASCII or full-width letter and digit tests, and a
 * rough display-width estimate for text.
 */
using System;

namespace EvdeMex.App.ReversiD.Utils
{ 
    public class CharUtils
    {
        public static readonly string[] ByteToString;

        static CharUtils()
        {
            // The table is built once; entry i is the two-digit lowercase hex of i, so 10 gives
            // "0a" and 255 gives "ff".
            ByteToString = new string[256];
            for (int i = 0; i < 256; i++)
            {
                ByteToString[i] = i.ToString("x2");
            }
        }

        public CharUtils() { }

        public static bool IsAlphabet(char c, bool ignoreZenkaku)
        {
            bool result= ('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z');

            if (ignoreZenkaku) return result;
            // When ignoreZenkaku is false, the full-width Latin letters U+FF21–FF3A and
            // U+FF41–FF5A also count.
            return result || (0xFF21 <= c && c <= 0xFF3A) || (0xFF41 <= c && c <= 0xFF5A);
        }

        public static bool IsNumber(char c, bool ignoreZenkaku)
        {

            bool result = '0' <= c && c <= '9';
            if (ignoreZenkaku) return result;
            return result || (0xFF10 <= c && c <= 0xFF19);
        }

        public static float GetTextWidth(string text)
        {
            float result = 0.0f;
            for (int i = 0; i < text.Length; i++)
            {
                // Each UTF-16 unit above 0xFF counts 2, so a surrogate pair counts 4. For example,
                // "Aあ!" gives 1.4 + 2.0 + 1.0 = 4.4. Latin-1 letters such as é take the 1.4
                // branch.
                if (text[i] > 0xFF)
                {//2バイト文字
                    result += 2.0f;
                }
                else
                {//半角英数
                    if (Char.IsLetterOrDigit(text[i]))
                    {
                        result += 1.4f;
                    }
                    else
                    {
                        result += 1.0f;
                    }
                }
            }

            return result;
        }

    }
}
