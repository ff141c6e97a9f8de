/*
 * Keeps one process-wide static map from string key to APICacheInfo, which APICache subclasses
 * fill with fetched data and its server time. Entries live until unset or until UnsetAll empties
 * the map.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches
{
    public static class APICacheTable
    {
        private static Dictionary<string, APICacheInfo> mCaches = new Dictionary<string, APICacheInfo>();

        public static void UnsetAll()
        {
            mCaches.Clear();
        }

        public static void Set(string key, double time, object data)
        {
            var cache = new APICacheInfo();
            cache.Key = key;
            cache.CachedTime = time;
            cache.CachedData = data;

            // Setting a key again replaces the whole entry, including its time.
            mCaches[key] = cache;
        }

        public static void Unset(string key)
        {
            // The key is kept with a null value rather than removed, and Info then returns null,
            // so readers treat it like a missing entry.
            mCaches[key] = null;
        }

        public static object CachedData(string key)
        {
            var info = Info(key);
            if (info == null) return null;
            return info.CachedData;
        }

        public static double CachedTime(string key)
        {
            var info = Info(key);
            // A missing or unset entry reports time 0.
            if (info == null) return 0;
            return info.CachedTime;
        }

        private static APICacheInfo Info(string key)
        {
            if (mCaches.ContainsKey(key))
            {
                return mCaches[key];
            }

            return null;
        }
    }
}
