/*
 * Process-wide battle error state held in two static slots: one API status and one exception.
 * Registering into a filled slot logs a duplicate message and overwrites the old value, and Reset
 * clears both slots. IsBattleStartFailed is true only for four asset-unmatched or class-undecided
 * statuses, and IsInvalidBattle only when an exception is stored.
 */
using System;
using SakashoAPI;

namespace EvdeMex.App.ReversiD.Battles.Services {
	public class BattleErrorRegistory {
		static APIStatus? _apiErrorStatus;

		public static bool IsBattleStartFailed {
			get {
				return _apiErrorStatus.HasValue &&
				(_apiErrorStatus.Value == APIStatus.ERRORS_PVPBATTLESTART_ASSETUNMATCHED ||
					_apiErrorStatus.Value == APIStatus.ERRORS_BATTLESTART_ASSETUNMATCHED ||
					_apiErrorStatus.Value == APIStatus.ERRORS_BATTLE_CLASSUNDECIDED ||
					_apiErrorStatus.Value == APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED
				);
			}
		}

		public static void Reset () {
			_apiErrorStatus = null;
			_error = null;
		}

		public static void RegisterAPIErrorStatus (APIStatus apiErrorStatus) {
			if (_apiErrorStatus != null) {
				UnityEngine.Debug.Log ("db dup register");
			}
			_apiErrorStatus = apiErrorStatus;
		}

		public static bool IsInvalidBattle {
			get {
				return _error != null;
			}
		}

		static Exception _error { get; set; }

		public static void RegisterError (Exception error) {
			if (_error != null) {
				UnityEngine.Debug.Log ("db dup register");
			}
			_error = error;
		}

		public static string ErrorMessage {
			get {
				if (_error == null) {
					// With no stored exception the message is an empty string rather than null.
					return string.Empty;
				}
				return _error.Message;
			}
		}
	}
}
