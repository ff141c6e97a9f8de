/*
 * Builds a text dump of a list: a header line with the label, then one line per element giving its
 * index, a tab, and its ToString text or null.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Utils
{
    public class DebugUtils
    {
        public static void DumpList<T>(List<T> list, string label = "", LogLevel logLevel = LogLevel.WARNING)
        {
            var index = 0;
            var buffSlot = string.Format("/// {0} ///\n", label);
            // A null list throws here, because ForEach is called on it.
            list.ForEach(
                (el) =>
                {
                    buffSlot += el == null
                        ? string.Format("{0}\tnull\n", index)
                        : string.Format("{0}\t{1}\n", index, el.ToString());
                    index++;
                }
            );

            switch (logLevel)
            {
            case LogLevel.LOG:
                break;

            case LogLevel.WARNING:
                break;

            case LogLevel.ERROR:
                break;
            }
        }
    }
}
