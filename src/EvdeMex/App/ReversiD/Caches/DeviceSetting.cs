/*
 * Keeps device-wide on/off settings for BGM, SE, voice, battle effects, vibration, stamps and PvP
 * start notices in one JSON object, which is loaded from a persistent file when the class is first
 * used. Each getter reads its key through AppModel helpers, passing true as the last argument.
 * Each setter stores the text from bool.ToString ("True" or "False") and rewrites the whole file
 * at once.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Caches {
	
	public class DeviceSetting : AppCache {

		private const string JSON_FILE_NAME = "user_setting.json";
		private const string KEY_BGM = "bgm";
		private const string KEY_SE = "se";
		private const string KEY_VOICE = "voice";
		private const string KEY_BATTLE_EFFECT = "battleEffect";
		private const string KEY_VIBRATION = "vibration";
		private const string KEY_STAMP = "stamp";
		private const string KEY_BATTLE_NOTIFICATION = "battle_notification";

		private static string mPath;
		private static JSONClass mJSON;

		/// <summary>
		/// Runs once before first use: it fixes the file path and then loads the file, so mJSON is
		/// non-null for every property afterwards.
		/// </summary>
		static DeviceSetting() {
			mPath = GetDevicePersistancePath(JSON_FILE_NAME);
			Restore();
		}

		/// <summary>
		/// 対人戦の開始通知を受け取るがどうかのフラグ
		/// </summary>
		public static bool EnabledPvPBattleNotification {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_BATTLE_NOTIFICATION, true); }
			set { mJSON[KEY_BATTLE_NOTIFICATION] = value.ToString(); Save(); }
		}

		/// <summary>
		/// BGM が有効かどうかのフラグ
		/// </summary>
		public static bool EnabledBGM {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_BGM, true); }
			set { mJSON[KEY_BGM] = value.ToString(); Save(); }
		}

		/// <summary>
		/// SE が有効かどうかのフラグ
		/// </summary>
		public static bool EnabledSE {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_SE, true); }
			set { mJSON[KEY_SE] = value.ToString(); Save(); }
		}

		/// <summary>
		/// ボイスが有効かどうかのフラグ
		/// </summary>
		public static bool EnabledVOICE {
			get {
				// When the voice entry fails validation, it is seeded from the current SE flag and
				// saved. With SE off and no voice key, the first read writes "False", so voice
				// starts out matching SE.
				if (!AppModel.ValidateJSONValue(mJSON, KEY_VOICE)) {
					mJSON[KEY_VOICE] = EnabledSE.ToString();
					Save();
				}
				return AppModel.ParseJSONValue<bool>(mJSON, KEY_VOICE, true);
			}
			set { mJSON[KEY_VOICE] = value.ToString(); Save(); }
		}

		/// <summary>
		/// バトルエフェクトが有効かどうかのフラグ
		/// </summary>
		public static bool EnabledBattleEffect {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_BATTLE_EFFECT, true); }
			set { mJSON[KEY_BATTLE_EFFECT] = value.ToString(); Save(); }
		}

		/// <summary>
		/// 振動が有効かどうかのフラグ
		/// </summary>
		public static bool EnabledVibration {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_VIBRATION, true); }
			set { mJSON[KEY_VIBRATION] = value.ToString(); Save(); }
		}

		/// <summary>
		/// スタンプが有効かどうかのフラグ
		/// </summary>
		public static bool EnabledStamp {
			get { return AppModel.ParseJSONValue<bool>(mJSON, KEY_STAMP, true); }
			set { mJSON[KEY_STAMP] = value.ToString(); Save(); }
		}

		/// <summary>
		/// Deletes the file and swaps in an empty object; nothing is written again until a setter
		/// calls Save.
		/// </summary>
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

			// A null read, a parse exception, or a root that is not a JSON object all leave mJSON
			// null here, and an empty object replaces it.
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
