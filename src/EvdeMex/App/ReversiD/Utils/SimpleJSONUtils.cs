/*
 * Reads a JSON node's string value as type T, returning the given fallback when the node or its
 * value is null or the conversion fails. Enums match only by the upper-cased name. Other types go
 * through Convert.ChangeType with the invariant culture, so "1.5" becomes 1.5 whatever the device
 * locale.
 */
using SimpleJSON;
using System;
using System.Globalization;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class SimpleJSONUtils
    {
        public static T ToValue<T>(JSONNode json, T fallThrow)
        {
            if (json == null) return fallThrow;
            var s = json.Value;
            if (s == null)
                return fallThrow;
            var t = typeof(T);
            if (t.IsEnum)
            {
                if (Enum.IsDefined(t, s.ToUpperInvariant()))
                    return (T)Enum.Parse(typeof(T), s.ToUpperInvariant());
                else
                    return fallThrow;
            }

            try
            {
                return (T)Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            catch
            {
                return fallThrow;
            }
        }
    }
}
