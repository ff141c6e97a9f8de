/*
 * Wraps a raw push payload dictionary and pulls out its id and display text. When "aps" is
 * present, the text comes only from aps.alert, with no fallback to "message". An empty or missing
 * text becomes " - ". A push counts as a user push when its PushId starts with the "U" prefix.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public class PushNotificationModel : IPushNotification
	{
		private const string USER_PUSH_ID_PREFIX = "U";

		private System.Collections.IDictionary mNotification;

		public PushNotificationModel (System.Collections.IDictionary notification, bool atLaunch)
		{
			mNotification = notification;
			AtLaunch = atLaunch;

			if (mNotification.Contains ("push_id")) {
				PushId = mNotification ["push_id"].ToString ();
			}
			if (mNotification.Contains ("aps")) {
				var message = mNotification ["aps"] as System.Collections.IDictionary;
				if (message != null && message.Contains ("alert")) {
					Description = message ["alert"].ToString ();
				}
			} else if (mNotification.Contains ("message")) {
				Description = mNotification ["message"].ToString ();
			}
			if (String.IsNullOrEmpty (Description)) {
				Description = " - ";
			}
		}

		public bool AtLaunch { get; private set; }

		public string Description { get; private set; }

		public string PushId { get; private set; }

		public bool IsUserPush {
			get {
				if (String.IsNullOrEmpty (PushId)) {
					return false;
				}
				// IndexOf returning 0 means the id starts with the prefix; for example, "U123" is
				// a user push and "123U" is not.
				return PushId.IndexOf (USER_PUSH_ID_PREFIX) == 0;
			}
		}
	}
}
