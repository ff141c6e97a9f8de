/*
 * Converts strings containing simple <font color=...> tags into plain text plus per-character
 * colour ranges for a UnityTTFBitmapTextField, and builds such tagged strings for fixed kinds of
 * values. SetHtmlText strips each matched tag pair, records the start index, inclusive end index
 * and parsed colour of the enclosed text in mTempColorTable, assigns the plain text, then applies
 * the ranges with addCharColor. The formatting helpers all go through FormatHtmlColor, whose
 * unquoted "#rrggbb" output fits the pattern's unquoted colour branch.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.swf;
using System;
using System.Text.RegularExpressions;

namespace EvdeMex.App.ReversiD.Utils
{
    public class HtmlUtils
    {
        /// <summary>
        /// Matches "&lt;font", whitespace, a color attribute (quoted with a matching quote, or
        /// unquoted up to whitespace or '&gt;'), then the shortest text up to the next
        /// &lt;/font&gt;. The begin tag, text and end tag are captured separately so their lengths
        /// can be removed.
        /// </summary>
        private static readonly string FONT_TAG_PATTERN = @"(?<key_begin_tag><font\s+" +
                                                         @"[^>]*color" + @"\s*=\s*" +
                                                         @"(?:(?<ignore_quot>[""'])(?<key_color>.*?)\k<ignore_quot>|(?<key_color>[^\s>]+))" +
                                                         @"[^>]*>)(?<key_text>(.|\n)*?)(?<key_end_tag></font>)";

        private const string DEFAULT_TRUNCATE_STRING = "...";

        /// <summary>
        /// Shared by every call; SetHtmlText clears it on entry and exit so that only the current
        /// call's ranges are applied.
        /// </summary>
        private static List<Dictionary<string, int>> mTempColorTable = new List<Dictionary<string, int>>();

        public static void SetHtmlText(UnityTTFBitmapTextField target_txt, string value, int maxLength = 0, string truncateString = DEFAULT_TRUNCATE_STRING)
        {
            mTempColorTable.Clear();
            var converted = value;

            try
            {
                Regex regex = new Regex(FONT_TAG_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                var matches = regex.Matches(converted);
                // num counts the characters already removed, because match indexes refer to the
                // original string. For "a<font color=#ff0000>bc</font>d", the 20-char begin tag at
                // 1 is removed, the end tag moves from 23 to 3, "bc" lands at 21-20=1, and
                // removing the 7-char end tag gives "abcd" with range 1..2 and colour 0xff0000.
                int num = 0;
                foreach (Match match in matches)
                {
                    int beginTagLen = match.Groups["key_begin_tag"].Length;
                    int iBeginTagIndex = match.Groups["key_begin_tag"].Index - num;
                    int endTagLen = match.Groups["key_end_tag"].Length;
                    int iEndTagIndex = match.Groups["key_end_tag"].Index - num;
                    converted = converted.Remove(iBeginTagIndex, beginTagLen);
                    iEndTagIndex -= beginTagLen;
                    num += beginTagLen;
                    int beginIndex = match.Groups["key_text"].Index - num;
                    int textLen = match.Groups["key_text"].Length;
                    converted = converted.Remove(iEndTagIndex, endTagLen);
                    num += endTagLen;
                    // Drops the first character of the captured colour, which is the '#' in the
                    // form FormatHtmlColor writes, and parses the rest as hex.
                    string colorHexStr = match.Groups["key_color"].Value.Substring(1);
                    Dictionary<string, int> dict = new Dictionary<string, int>();
                    dict["begin_index"] = beginIndex;
                    dict["end_index"] = beginIndex + textLen - 1;
                    dict["color"] = int.Parse(colorHexStr, System.Globalization.NumberStyles.HexNumber);
                    mTempColorTable.Add(dict);
                }
            }
            catch (Exception)
            {
                // タグの解析に失敗する（未知のフォーマットを発見した）場合は、ただのフォントとして処理をする。
                converted = value;
            }
            // Keeps maxLength-1 characters and appends the suffix, so maxLength 10 with "..."
            // gives 9+3=12 characters. A null truncateString falls back to "...".
            if ((maxLength > 0) && converted.Length > maxLength)
            {
                string truncate = truncateString ?? DEFAULT_TRUNCATE_STRING;
                string substr = converted.Substring(0, maxLength - 1);
                converted = string.Format("{0}{1}", substr, truncate);
            }
            target_txt.text = converted;

            // Runs after the text is assigned, because the ranges index into the tag-free string.
            mTempColorTable.ForEach((Dictionary<string, int> info) =>
            {
                target_txt.addCharColor(info["begin_index"], info["end_index"], ColorUtils.HexToColor(info["color"]));
            });

            mTempColorTable.Clear();
        }

        public static string Gold(long gold)
        {
            return FormatHtmlColor(gold.ToString(), "f69600");
        }

        public static string BattleCoin(long coin, bool useNamePrefix = false)
        {
            var str = coin.ToString();
            if (useNamePrefix)
            {
                // The label and the trailing space sit inside the same coloured span as the
                // number.
                str = "逆轉幣 × " + str + " ";
            }
            return FormatHtmlColor(str, "ff4c2f");
        }

        public static string ReverseCoin(long coin)
        {
            return FormatHtmlColor(coin.ToString(), "00b086");
        }

        public static string EventCoin(long coin)
        {
            return FormatHtmlColor(coin.ToString(), "8e268d");
        }

        public static string CardName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        public static string EvoItemName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        public static string EventName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        public static string FormatHtmlColor(string text, string color)
        {
            // A null text or colour yields an empty string instead of a tag.
            if (text == null || color == null)
            {
                return string.Empty;
            }
            return string.Format("<font color=#{0}>{1}</font>", color, text);
        }
    }
}
