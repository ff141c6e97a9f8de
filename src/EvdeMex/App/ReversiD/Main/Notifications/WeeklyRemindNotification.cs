/*
 * Schedules a weekly local reminder on a configured weekday and time of day, pushed at least the
 * configured number of days into the future.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public class WeeklyRemindNotification : LocalNotification<WeeklyRemindNotification>
	{
		protected override string mCachedKey { get { return "_WeeklyRemindNotification_"; } }

		protected override JSONNode mSetting { get { return StaticData.Instance.WeeklyRemindSetting; } }

		protected override DateTime mFireDate {
			get {
				if (mSetting ["days"] == null || mSetting ["day_of_week"] == null || mSetting ["time"] == null) {
					return DateTime.MinValue;
				}

				int days = (int)mSetting ["days"].AsDouble;
				var dayOfWeek = (DayOfWeek)Enum.Parse (typeof(DayOfWeek), mSetting ["day_of_week"].Value);
				var time = TimeSpan.Parse (mSetting ["time"].Value);

				var today = DateTime.Today;
				// The +6 keeps the sum non-negative (range 0..12). Together with %7+1 below, this
				// yields 1..7 days ahead, never today. Example: today Wednesday(3), target
				// Monday(1): 1-3+6=4, 4%7+1=5 days.
				var distance = (DayOfWeek)((int)dayOfWeek - (int)today.DayOfWeek + 6);
				var next = today.AddDays ((int)distance % 7 + 1).Add (time);

				// Whole weeks are added until the gap reaches days. Example: days=10 and the next
				// weekday is 5 days away, so 5, then 12, which passes.
				while ((next - today).Days < days) {
					next = next.AddDays (7);
				}

				return next;
			}
		}
	}
}
