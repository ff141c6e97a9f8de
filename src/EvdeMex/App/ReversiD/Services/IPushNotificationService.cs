/*
 * Wraps push notifications: a settable badge count, a permission flag and a token, registration
 * with token and error callbacks, a received-message callback taking a dictionary and a bool, plus
 * permission and launch checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Services
{
	public interface IPushNotificationService
	{
		int BadgeCount {get; set;} // バッジ数
		bool AllowedBySettingApp { get; }
		string PushToken { get; } // 登録Push用トークン

		void Destroy ();
		void Register(Action<string> token, Action<string> error);
		void UnRegister ();
		void RemoveAll ();
		void SetReceivedCallback(Action<IDictionary, bool> callback);
		void CheckDenyPermissionInAlertByUser ();
		void CheckLaunchNotification();
	}
}
