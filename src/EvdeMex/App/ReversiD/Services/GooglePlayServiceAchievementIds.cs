/*
 * Holds a list of Google Play achievement entries in a ScriptableObject asset loaded from the
 * GooglePlayService folder under Resources. Lookups by identifier return an entry's position in
 * the list or its xp text.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Services
{
    public class GooglePlayServiceAchievementIds : ScriptableObject
    {
        [Serializable]
        public class AchievementId
        {
            public string identifier;
            public string name;
            public string xp;
        }

        public AchievementId[] ids = new AchievementId[0];

        public const string ASSET_PATH = "GooglePlayService";
        public const string ASSET_NAME = "GooglePlayServiceAchievementIds";

        public int GetOrder(string identifier)
        {
            var index = Array.FindIndex(ids, id => id.identifier == identifier);
            // Returns the zero-based position in the asset's order, or -1 when no entry has that
            // identifier.
            return index;
        }

        public string GetXp(string identifier)
        {
            var entry = Array.Find(ids, id => id.identifier == identifier);
            return entry.xp;
        }

        public static GooglePlayServiceAchievementIds Instance
        {
            get
            {
                // Loads from Resources on every access with no caching, and gives null when the
                // asset is not found there.
                var asset = Resources.Load<GooglePlayServiceAchievementIds>(ASSET_PATH + "/" + ASSET_NAME);
                return asset;
            }
        }
    }
}
