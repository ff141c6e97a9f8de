/*
 * Keeps a static in-memory table from CardBoxCacheKey to a dictionary of ICardBoxState by
 * CardBoxStateType. It is separate from APICacheTable and has no expiry; entries stay until unset
 * or until UnsetAll.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public static class CardBoxStateCache
    {
        private static Dictionary<CardBoxCacheKey, Dictionary<CardBoxStateType, ICardBoxState>> mCacheTable = new Dictionary<CardBoxCacheKey, Dictionary<CardBoxStateType, ICardBoxState>>();

        public static void UnsetAll()
        {
            mCacheTable.Clear();
        }

        public static Dictionary<CardBoxStateType, ICardBoxState> Get(CardBoxCacheKey key)
        {
            if (mCacheTable.ContainsKey(key))
            {
                // Get never returns null: a missing key or null value yields a new empty
                // dictionary that is not stored, so filling it does not change the cache.
                return mCacheTable[key] ?? new Dictionary<CardBoxStateType, ICardBoxState>();
            }

            return new Dictionary<CardBoxStateType, ICardBoxState>();
        }

        public static void Set(CardBoxCacheKey key, Dictionary<CardBoxStateType, ICardBoxState> target)
        {
            // Passing null removes the key; otherwise the given dictionary itself is stored, so
            // later edits to it show through Get.
            if (target == null) {
                Unset(key);
            } else {
                mCacheTable[key] = target;
            }
        }

        public static void Unset(CardBoxCacheKey key)
        {
            // Unsetting an unknown key does nothing.
            if (mCacheTable.ContainsKey(key))
            {
                mCacheTable.Remove(key);
            }
        }
    }
}
