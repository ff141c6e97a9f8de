/*
 * Holds one APICacheTable entry: its key, storage time and cached object.
 */
namespace EvdeMex.App.ReversiD.Caches
{
    public class APICacheInfo
    {
        public string Key;
        public double CachedTime;
        public object CachedData;
    }
}
