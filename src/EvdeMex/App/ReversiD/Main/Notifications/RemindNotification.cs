/*
 * Schedules a local reminder a configured number of hours from now, read from the static "hours"
 * setting.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Models;
using OverallModels = EvdeMex.App.ReversiD.Main.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public class RemindNotification : LocalNotification<RemindNotification>
	{
		protected override string mCachedKey { get { return "_RemindNotification_"; } }

		protected override SimpleJSON.JSONNode mSetting { get { return StaticData.Instance.RemindSetting; } }

		protected override System.DateTime mFireDate {
			get {
				if (mSetting ["hours"] == null) {
					return System.DateTime.MinValue;
				}
				// AsDouble lets fractional hours count: 1.5 gives a fire time 90 minutes after
				// now.
				System.DateTime fireDate = System.DateTime.Now.AddHours (mSetting ["hours"].AsDouble);
				return fireDate;
			}
		}
	}
}
