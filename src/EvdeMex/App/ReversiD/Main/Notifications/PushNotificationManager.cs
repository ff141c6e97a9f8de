/*
 * Manages remote push notifications on top of a platform push service: it fetches the device push
 * token, registers it on the server together with the user's on/off choice, and collects incoming
 * pushes. Enabling goes UpdatePushNotificationEnabled, then RetrievePushToken if no token is
 * cached yet, then RegisterPushToken, then DispatchEvent. Every outcome, success or error, reaches
 * listeners through OperatingPushNotificationEnabledEvent. Incoming pushes arrive through the
 * service callback that the static constructor installs. There they are filtered, marked read on
 * the server and put into a shared pending queue, which callers read with
 * GetPendingPushNotifications and empty with ClearPendingPushNotifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Services;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public static class PushNotificationManager
	{
		static PushNotificationManager ()
		{
			// The empty handler means the event is never null, so DispatchEvent can raise it
			// without a null check.
			OperatingPushNotificationEnabledEvent += delegate {};
			// Static field initializers run before this body, so mPNService already exists when
			// the receive callback is attached.
			SetReceivedCallback ();
		}

		private static Queue<IPushNotification> mPendingPushQueue = new Queue<IPushNotification> ();
		private static IPushNotificationService mPNService = PushNotificationService.Create ();

		public static event EventHandler<EnabledNotificationEventArgs> OperatingPushNotificationEnabledEvent;

		public static bool AllowedBySettingApp {
			get { return mPNService.AllowedBySettingApp; }
		}

		public static string RetrievedPushToken {
			get { return mPNService.PushToken; }
		}

		public static void CheckRegistrationStatus ()
		{
			mPNService.CheckDenyPermissionInAlertByUser ();
		}

		public static void RetrievePushToken (Action<string> successCallback, Action<string> errorCallback)
		{
			if (!AllowedBySettingApp) {
				// errorCallback gets null rather than a message when the OS settings block
				// notifications.
				errorCallback (null);
				return;
			}

			mPNService.Register (receivedPushToken => {
				if (successCallback != null) successCallback (receivedPushToken);
				// Clearing the captured callback after its first call means each of the two
				// callbacks runs at most once, even if the service reports more than once.
				successCallback = null;
			}, errorMessage => {
				if (errorCallback != null) errorCallback (errorMessage);
				errorCallback = null;
			});
		}

		public static void UpdatePushNotificationEnabled (bool operatingPushEnabled)
		{
			if (operatingPushEnabled && !AllowedBySettingApp) {
				DispatchEvent ("[設定]アプリの通知からオセロニアの通知をONにした上で、こちらの設定もONにしてください。");
				return;
			}

			// 取れていない場合は再取得
			if (RetrievedPushToken == null) {
				// Registration runs whether or not the token arrives; RegisterPushToken then
				// raises the missing-token error only when enabling.
				RetrievePushToken (token => RegisterPushToken (operatingPushEnabled),
					errorMessage => RegisterPushToken (operatingPushEnabled));
				return;
			}

			RegisterPushToken (operatingPushEnabled);
		}

		public static void CheckLaunchNotification ()
		{
			if (mCheckedLaunchNotification) return; // チェックしたらもうやらない

			mPNService.CheckLaunchNotification ();
			// The flag makes launch-notification checks happen once per process.
			mCheckedLaunchNotification = true;
		}

		public static Queue<IPushNotification> GetPendingPushNotifications ()
		{
			// Returns a copy, so dequeuing from it leaves the shared queue untouched.
			return new Queue<IPushNotification> (mPendingPushQueue);
		}

		public static void ClearPendingPushNotifications ()
		{
			mPendingPushQueue.Clear ();
		}

		private static bool mCheckedLaunchNotification = false;

		private static void SetReceivedCallback ()
		{
			mPNService.SetReceivedCallback ((notification, atLaunch) => {
				if (notification == null) {
					return;
				}

				// ペンディングに溜め込む
				var newPush = new PushNotificationModel (notification, atLaunch);
				if (String.IsNullOrEmpty (newPush.PushId)) {
					return; // PushIdがない
				}
				// A push counts as a duplicate only if an already queued item has the same PushId
				// and Description. Launch pushes and non-user pushes are never queued, so they are
				// never treated as duplicates.
				if (mPendingPushQueue.Any (pendingPush => pendingPush.PushId == newPush.PushId && pendingPush.Description == newPush.Description)) {
					return; // もうある
				}

				// 非同期で既読を付ける
				if (UserManager.Instance.HaveValidSession) {
					var request = new ReadPushNotificationAPI (UserManager.Instance.Session);
					request.Send (newPush.PushId);
				}

				// 起動時のプッシュは処理しない
				if (atLaunch) {
					return;
				}

				// 起動時以外（アプリ起動中のプッシュ） - Queueに追加する
				if (!newPush.IsUserPush) {// ユーザー毎のプッシュでなければ追加しない
					return;
				}
				mPendingPushQueue.Enqueue (newPush);
			});
		}

		private static void RegisterPushToken (bool operatingPushEnabled)
		{
			if (!UserManager.Instance.HaveValidSession) {
				return; // セッションが残っていない場合はできない
			}

			// プッシュをONにする場合はトークンが取得済みであること
			if (operatingPushEnabled && RetrievedPushToken == null) {
				DispatchEvent ("プッシュ通知に必要なトークンを取得できませんでした。"); 
				return;// できない
			}

			var request = new PushTokenAPI (UserManager.Instance.Session);
			// Success and failure both store the requested on/off value locally. Only the failure
			// dispatch carries the API error message.
			request.RegisterCallback (sender => {
				UserManager.Instance.ChangeOperatingPushEnabled (operatingPushEnabled);
				DispatchEvent (null);
			}, (sender, apiError) => {
				UserManager.Instance.ChangeOperatingPushEnabled (operatingPushEnabled);
				DispatchEvent (apiError.Message);
			});
			request.Send (RetrievedPushToken, operatingPushEnabled);
		}

		private static void DispatchEvent (string errorMessage)
		{
			// Listeners receive the user's current enabled flag; a null message means success. The
			// sender is always null.
			var eventArgs = new EnabledNotificationEventArgs (UserManager.Instance.OperatingPushEnabled, errorMessage == null ? null : errorMessage);
			OperatingPushNotificationEnabledEvent (null, eventArgs);
		}
	}
}
