/*
 * Records timing marks as tab-separated lines of label, milliseconds since start and milliseconds
 * since the previous mark. ToString joins them one per line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvdeMex.App.ReversiD.Utils
{
    public class CheckPerformanceUtil
    {
        private DateTime start;
        private DateTime prev;
        private List<String> messages;

        public CheckPerformanceUtil()
        {
            messages = new List<string>();
            start = prev = System.DateTime.Now;
        }

        public String Mark(String label)
        {

            // Example: marks at 100 ms and 250 ms after construction give "a\t100\t100" and then
            // "b\t250\t150".
            var x = System.DateTime.Now.Subtract(start).TotalMilliseconds;
            var s = System.DateTime.Now.Subtract(prev).TotalMilliseconds;
            prev = System.DateTime.Now;

            var w = label + "\t" + x + "\t" + s;
            messages.Add(w);
            return w;
        }

        public void Clear()
        {
            // Only the start point resets; prev and the recorded lines are kept.
            start = DateTime.Now;
        }

        public String ToString() {

            var result = new StringBuilder();
            for (int i = 0; i < messages.Count; i++)
            {
                result.Append(messages[i] + "\n");
            }
            return result.ToString();
        }
    }
}
