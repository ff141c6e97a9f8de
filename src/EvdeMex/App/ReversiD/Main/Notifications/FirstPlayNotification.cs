/*
 * Schedules a reminder to finish the first play session. It registers only when
 * FirstPlayHelper.Status is neither UNKNOWN nor COMPLETED and the base checks pass. The fire time
 * is the configured clock time tomorrow, pushed one more day when that is less than 24 hours away.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// ファーストプレイの完了を促進するローカル通知
    /// </summary>
    public class FirstPlayNotification : LocalNotification<FirstPlayNotification>
    {
        protected override string mCachedKey { get { return "_FirstPlayNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.FirstPlayRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                if (mSetting ["time"] == null) return DateTime.MinValue;

                // Only the hour, minute and second of the parsed "time" are used.
                DateTime settingTime = DateTime.Parse(mSetting ["time"].Value);
                // Starts from midnight tomorrow plus the configured time of day.
                DateTime fireDate = DateTime.Today.AddDays(1).Add(new TimeSpan(settingTime.Hour, settingTime.Minute,
                                                                                settingTime.Second));

                // The result is at least 24 and under 48 hours from now. For example, at 21:00 on
                // day 1 with time "20:00", day 2 at 20:00 is 23 hours away, so it moves to day 3.
                // With "22:00", day 2 at 22:00 is 25 hours away and stays.
                if (fireDate - DateTime.Now < new TimeSpan(24, 0, 0)) fireDate = fireDate.Add(new TimeSpan(24, 0, 0));

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "ファーストプレイ完了促進通知すべきか確認...";
                bool requiredResult = true;

                // The progress checks come before the base check, so an unknown or completed
                // status blocks registration whatever the settings are.
                if (FirstPlayHelper.Status == Common.Essentials.FirstPlayStatus.UNKNOWN) {
                    logStr += "ファーストプレイ進捗が確認できないため通知しない";
                    requiredResult = false;
                } else if (FirstPlayHelper.Status == Common.Essentials.FirstPlayStatus.COMPLETED) {
                    logStr += "ファーストプレイを完了しているため通知しない";
                    requiredResult = false;
                } else if (base.mRequired == false) {
                    logStr += "スタティックデータが不正なため通知できない";
                    requiredResult = false;
                }

                return requiredResult;
            }
        }
    }
}
