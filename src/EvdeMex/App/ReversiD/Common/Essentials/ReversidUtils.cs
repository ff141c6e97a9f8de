/*
 * Provides Json.NET round-tripping of whole object graphs, plus small numeric helpers for screen
 * shape and approximate float comparison.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public static class ReversidUtils
    {
        /// <summary>
        /// Writes $id/$ref markers so shared or cyclic objects come back as one instance, and $type
        /// names so interface-typed members get their concrete types. Null and default-valued
        /// members are omitted, so restoring relies on those defaults.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings serializeSetting = new Newtonsoft.Json.JsonSerializerSettings
        {
            PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling.Objects,
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All,
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
            DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
        };

        /// <summary>
        /// Reads the $type names written by Serialize; both settings must agree for a round trip.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings deserializeSetting = new Newtonsoft.Json.JsonSerializerSettings
        {
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All,
            // The saved members replace what a constructor made (a GameMaster's board and turn states).
            ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace,
        };

        public static string Serialize(this object o)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.None, serializeSetting);
        }

        public static T DeSerialize<T>(this string serialized)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(serialized, deserializeSetting);
        }

        internal static bool IsVerticalLongScreen(int width, int height)
        {
            // True when the width-to-height ratio is at or below the fixed threshold: 540 by 1200
            // gives 0.45 and counts as tall.
            return ((float)width / (float)height) <= 0.5111313f;  // W / H
        }
        
        public static bool IsEqualsFloat(this float a, float b)
        {
            // Both values are scaled by 100 before STMath.RoundToInt and match when the results
            // agree; IsEqualsFloat2 does the same with 1000.
            return Utils.Essentials.STMath.RoundToInt(a * 100) == Utils.Essentials.STMath.RoundToInt(b * 100);
        }

        public static bool IsEqualsFloat2(float a, float b)
        {
            return Utils.Essentials.STMath.RoundToInt(a * 1000) == Utils.Essentials.STMath.RoundToInt(b * 1000);
        }

        public static bool IsEqualsDouble(double a, double b)
        {
            // Narrows both doubles to float, then uses the comparison scaled by 100.
            return IsEqualsFloat((float)a, (float)b);
        }

    }
}
