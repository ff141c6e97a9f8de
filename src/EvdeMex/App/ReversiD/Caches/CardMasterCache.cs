/*
 * Keeps the card master JSON in one device-wide file plus two PlayerPrefs values: the
 * last-modified time and the hash of the saved text. Save writes all three. Restore loads the file
 * only when its hash matches the stored one; otherwise it deletes the file, sets last-modified to
 * 0 and starts from an empty object. Get returns the loaded object's "data" member, or null before
 * Restore or when that member is missing.
 */
using UnityEngine;
using System;

using EvdeMex.App.ReversiD.Utils;

using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches
{
    public class CardMasterCache : AppCache
    {
        private const string JSON_FILE_NAME = "card_master.json";
        private const string LAST_MODIFIED_KEY_NAME = "card_master_last_modified";
        private const string HASH_KEY_NAME = "card_master_json_hash";

        private static string mPath = AppCache.GetDevicePersistancePath(JSON_FILE_NAME);
        private static JSONClass mJSON;

        public static void Save(string value, double lastModified)
        {
            // A null value writes nothing and leaves the stored time and hash unchanged.
            if (value == null) return;

            AppCache.Save(mPath, value);
            SetLastModified(lastModified);
            // The text's hash is kept so Restore can tell whether the file still matches what was
            // saved.
            SetJsonHash(value.GetHashCode());
        }

        public static JSONNode Get()
        {
            if (mJSON == null || mJSON["data"] == null)
            {
                return null;
            }
            return mJSON["data"];
        }

        public static void Restore()
        {
            string json = AppCache.Restore(mPath, null);

            // Hasheが違ったらリセット
            if (json == null || json.GetHashCode() != GetJsonHash())
            {
                Reset();
                return;
            }

            try
            {
                if (json != null)
                {
                    mJSON = JSON.Parse(json).AsObject;
                }
            }
            catch (Exception) { }

            // A parse exception keeps any previously loaded object; a root that is not an object
            // gives null and is replaced by an empty one.
            if (mJSON == null)
            {
                Init();
            }
        }

        public static void DeleteCacheFile()
        {
            AppCache.Delete(mPath);
            // Only the file and the last-modified time are reset; the stored hash and the loaded
            // object stay.
            SetLastModified(0.0);
        }

        public static double GetLastModified()
        {
            return PlayerPrefsUtils.GetDouble(LAST_MODIFIED_KEY_NAME);
        }

        public static int GetJsonHash()
        {
            // PlayerPrefs.GetInt returns 0 when the key has never been set.
            return PlayerPrefs.GetInt(HASH_KEY_NAME);
        }

        private static void Reset()
        {
            DeleteCacheFile();
            Init();
        }

        private static void SetLastModified(double lastmodified)
        {
            PlayerPrefsUtils.SetDouble(LAST_MODIFIED_KEY_NAME, lastmodified);
        }

        private static void SetJsonHash(int hashValue)
        {
            PlayerPrefs.SetInt(HASH_KEY_NAME, hashValue);
        }

        private static void Init()
        {
            mJSON = new JSONClass();
        }
    }
}
