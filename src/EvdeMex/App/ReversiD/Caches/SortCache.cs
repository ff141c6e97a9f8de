/*
 * Stores string sort choices by key in a JSON file, which is loaded once in the static constructor
 * and rewritten on every Set that changes a value.
 */
using System;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches {
	public class SortCache : AppCache {
		
		private const string JSON_FILE_NAME = "card_sort.json";

		private static string mPath;
		private static JSONClass mJSON;

		static SortCache() {
			mPath = GetDevicePersistancePath(JSON_FILE_NAME);
			Restore();
		}

		public static void Set(string key, string value) {
			if (mJSON == null || key == null || value == null) {
				return;
			}

			// Skips the write when the stored text already equals value, so repeated identical
			// calls do not touch the file.
			if (mJSON[key].Value == value) {
				return;
			}

			mJSON[key] = value;
			Save();
		}

		public static string Get(string key) {
			// A missing cache or missing key yields string.Empty rather than null.
			if (mJSON == null) {
				return string.Empty;
			}

			JSONNode value = mJSON[key];
			if (value == null) {
				return string.Empty;
			}

			return value;
		}
		
		public static void Reset() {
			Delete(mPath);
			Init();
		}

		private static void Restore() {
			string json = Restore(mPath);
			try {
				if (json != null) {
					mJSON = JSON.Parse(json).AsObject;
				}
			} catch (Exception) {}

			if (mJSON == null) {
				Init();
			}
		}
		
		private static void Save() {
			Save(mPath, mJSON.ToString());
		}
		
		private static void Init() {
			mJSON = new JSONClass();
		}
	}
}
