/*
 * Holds one user's grouped key/value strings in a JSON file chosen by user id. Changes only set
 * mDirty; Save writes the whole object and clears the flag, so callers decide when disk writes
 * happen.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Caches {
	public sealed class UserCache : AppCache {
		
		private const string JSON_FILE_NAME = "user_cache.json";

		private static ulong mUserId;
		private static string mPath;
		private static JSONClass mJSON;
		private static bool mDirty;

		public static void InitWithUserId(ulong userId) {
			// Reloads only when the id changes. Because mUserId starts at 0, passing 0 first loads
			// nothing and leaves mJSON null, so the other methods return early.
			if (mUserId != userId) {
				mUserId = userId;
				mPath = GetUserPersistancePath(userId, JSON_FILE_NAME);
				Restore();
			}
		}

		public static void Add(string group, string key, string value) {
			if (mJSON == null || group == null || key == null || value == null) {
				return;
			}

			if (mJSON[group] == null) {
				mJSON[group] = new JSONClass();
			}

			if (mJSON[group][key].Value == value) {
				return;
			}

			mJSON[group][key] = value;
			mDirty = true;
		}

		public static void Remove(string group, string key) {
			if (mJSON == null || group == null || key == null) {
				return;
			}
			
			if (mJSON[group] == null) {
				return;
			}
			
			// Marks the cache dirty even when the key was absent, so the next Save still rewrites
			// the file.
			mJSON[group].Remove(key);
			mDirty = true;
		}

		public static void RemoveGroup(string group) {
			if (mJSON == null || group == null) {
				return;
			}
			
			if (mJSON[group] == null) {
				return;
			}
			
			mJSON.Remove(group);
			mDirty = true;
		}

		public static IEnumerable<string> GetKeys(string group) {
			
			if (mJSON == null || group == null) {
				return null;
			}

			if (mJSON[group] == null) {
				return null;
			}

			return mJSON[group].Keys;
		}

		public static string Get(string group, string key) {
			if (mJSON == null || group == null || key == null) {
				return null;
			}
			
			return mJSON[group][key];
		}

		public static bool IsEqualValue(string group, string key, string value) {
			if (value == null) {
				return false;
			}
			return Get(group, key) == value;
		}

		public static void DeleteCacheFile(ulong userId) {
			// Removes only the file on disk; the in-memory object and mDirty are untouched, so a
			// later Save to the same path can write it back.
			if (userId <= 0) {
				return;
			}
			string path = GetUserPersistancePath(userId, JSON_FILE_NAME);
			Delete(path);
		}

		public static void Save() {
			if (!mDirty) {
				return;
			}

			if (mPath == null || mJSON == null) {
				return;
			}
			
			Save(mPath, mJSON.ToString());
			mDirty = false;
		}

		private static void Restore() {
			string json = Restore(mPath);
			// Cleared before parsing so that a failed load for a new user does not keep the
			// previous user's data.
			mJSON = null;
			try {
				if (json != null) {
					mJSON = JSON.Parse(json).AsObject;
				}
			}
			catch (Exception) {}
			
			if (mJSON == null) {
				Init();
			}
		}


		private static void Init() {
			mJSON = new JSONClass();
			// A fresh empty object counts as unsaved, so the next Save creates the file.
			mDirty = true;
		}
	}
}
