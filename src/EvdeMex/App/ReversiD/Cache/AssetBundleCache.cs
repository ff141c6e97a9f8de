/*
 * Records which version of each asset bundle is cached, when it was cached and for how many days
 * it stays valid. AssetBundleCacheVersions keeps these records in a name-keyed dictionary, which
 * Unity cannot serialize. OnBeforeSerialize therefore copies the dictionary into parallel names
 * and entries lists, and OnAfterDeserialize rebuilds it from them. Each AssetBundleCacheEntry
 * holds a prebuilt JSON string, refreshed whenever its time changes, so ToJsonFast can write the
 * record without a serializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Cache
{
    [Serializable]
    public class AssetBundleCacheEntry
    {
        /// <summary>
        /// A new entry is stamped with the current local time; a validDays of 0 means it never
        /// expires.
        /// </summary>
        public AssetBundleCacheEntry(string version, int validDays)
        {
            this.version = version;
            this.validDays = validDays;
            // The time is kept as a string in the current culture's format and is read back with
            // DateTime.Parse in IsExpred.
            this.time = DateTime.Now.ToString();
            this.UpdateJsonString();
        }
        public void UpdateCacheTime()
        {
            this.time = DateTime.Now.ToString();
            this.UpdateJsonString();
        }
        /// <summary>
        /// Builds the JSON by hand, writing validDays as a quoted string, for example
        /// {"version":"3","time":"...","validDays":"7"}; it must run after every change to these
        /// fields.
        /// </summary>
        private void UpdateJsonString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("{\"version\":\"");
            stringBuilder.Append(this.version);
            stringBuilder.Append("\",\"time\":\"");
            stringBuilder.Append(this.time);
            stringBuilder.Append("\",\"validDays\":\"");
            stringBuilder.Append(this.validDays);
            stringBuilder.Append("\"}");
            this.jsonString = stringBuilder.ToString();
        }
        /// <summary>
        /// True once the current time is strictly later than the cache time plus validDays. For
        /// example, an entry cached with validDays 7 expires just after seven days. A negative
        /// count moves the limit into the past, so the entry is expired at once.
        /// </summary>
        public bool IsExpred()
        {
            if (this.validDays == 0)
            {
                return false;
            }
            DateTime t = DateTime.Parse(this.time);
            DateTime t2 = DateTime.Now;
            DateTime t3 = t.AddDays((double)this.validDays);
            return DateTime.Compare(t2, t3) > 0;
        }
        /// <summary>
        /// The collection calls this after deserialization because jsonString is private and not
        /// serialized, so it must be rebuilt.
        /// </summary>
        public void OnAfterDeserialize()
        {
            this.UpdateJsonString();
        }
        public string ToJsonFast()
        {
            return this.jsonString;
        }
        public string version;
        public string time;
        public int validDays;
        private string jsonString;
    }

    [Serializable]
    public class AssetBundleCacheVersions : ISerializationCallbackReceiver
    {

        /// <summary>
        /// Both lists are filled in the same order, so names[i] is the key for entries[i].
        /// </summary>
        public void OnBeforeSerialize()
        {
            this.names.Clear();
            this.entries.Clear();
            foreach (KeyValuePair<string, AssetBundleCacheEntry> keyValuePair in this.entryMap)
            {
                this.names.Add(keyValuePair.Key);
                this.entries.Add(keyValuePair.Value);
            }
        }
        public void OnAfterDeserialize()
        {
            this.entryMap.Clear();
            // Only pairs present in both lists are restored, and extra items in the longer list
            // are dropped. A repeated name makes Dictionary.Add throw.
            int num = Mathf.Min(this.names.Count, this.entries.Count);
            for (int i = 0; i < num; i++)
            {
                this.entryMap.Add(this.names[i], this.entries[i]);
            }
            // Every entry in the list is refreshed, including any beyond the paired count.
            foreach (AssetBundleCacheEntry assetBundleCacheEntry in this.entries)
            {
                assetBundleCacheEntry.OnAfterDeserialize();
            }
        }
        public bool IsCached(string name)
        {
            return this.entryMap.ContainsKey(name);
        }
        public bool IsVersionCached(string name, string version)
        {
            AssetBundleCacheEntry assetBundleCacheEntry = null;
            bool flag = this.entryMap.TryGetValue(name, out assetBundleCacheEntry);
            return flag && version == assetBundleCacheEntry.version;
        }
        /// <summary>
        /// Replaces any existing entry for the name, which resets its time to now.
        /// </summary>
        public void StoreVersion(string name, string version, int validDays)
        {
            this.entryMap[name] = new AssetBundleCacheEntry(version, validDays);
        }
        public void RemoveVersion(string name)
        {
            if (this.entryMap.ContainsKey(name))
            {
                this.entryMap.Remove(name);
            }
        }
        /// <summary>
        /// Returns false when the name is unknown or its entry never expires, since an entry with
        /// validDays 0 has no time to refresh.
        /// </summary>
        public bool UpdateCacheTime(string name)
        {
            bool result = false;
            AssetBundleCacheEntry assetBundleCacheEntry = null;
            bool flag = this.entryMap.TryGetValue(name, out assetBundleCacheEntry);
            if (flag && assetBundleCacheEntry.validDays != 0)
            {
                assetBundleCacheEntry.UpdateCacheTime();
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Keys are collected first and removed afterwards, because removing from a Dictionary
        /// while enumerating it throws. The returned list holds the removed names.
        /// </summary>
        public List<string> RemoveExpiredVersions()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, AssetBundleCacheEntry> keyValuePair in this.entryMap)
            {
                string key = keyValuePair.Key;
                AssetBundleCacheEntry value = keyValuePair.Value;
                if (value.IsExpred())
                {
                    list.Add(key);
                }
            }
            foreach (string key2 in list)
            {
                this.entryMap.Remove(key2);
            }
            return list;
        }
        /// <summary>
        /// Reads the lists, not the dictionary, so it reflects the state as of the last
        /// OnBeforeSerialize. Names are written as they are and entries use their prebuilt strings;
        /// empty lists give {"names":[],"entries":[]}.
        /// </summary>
        public string ToJsonFast()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("{\"names\":[");
            for (int i = 0; i < this.names.Count; i++)
            {
                stringBuilder.Append("\"");
                stringBuilder.Append(this.names[i]);
                stringBuilder.Append("\"");
                if (i != this.names.Count - 1)
                {
                    stringBuilder.Append(",");
                }
            }
            stringBuilder.Append("],\"entries\":[");
            for (int j = 0; j < this.entries.Count; j++)
            {
                stringBuilder.Append(this.entries[j].ToJsonFast());
                if (j != this.entries.Count - 1)
                {
                    stringBuilder.Append(",");
                }
            }
            stringBuilder.Append("]}");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Throws KeyNotFoundException when the name is absent.
        /// </summary>
        public AssetBundleCacheEntry DebugGetEntry(string name)
        {
            return this.entryMap[name];
        }

        /// <summary>
        /// The live store for every lookup and change; the two lists below only hold its serialized
        /// copy.
        /// </summary>
        internal Dictionary<string, AssetBundleCacheEntry> entryMap = new Dictionary<string, AssetBundleCacheEntry>();

        [SerializeField]
        private List<string> names = new List<string>();

        [SerializeField]
        private List<AssetBundleCacheEntry> entries = new List<AssetBundleCacheEntry>();
    }
}
