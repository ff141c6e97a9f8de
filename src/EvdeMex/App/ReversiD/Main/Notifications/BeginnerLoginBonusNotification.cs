/*
 * Schedules a local reminder about beginner login bonus rewards. It registers only when a caller
 * has set Required to true and the base checks pass. The fire time is the configured clock time on
 * the day reached by adding "hours" to the current time. It moves one day later when that moment
 * is earlier than the shifted time.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// 初心者ログボ訴求のローカル通知
    /// </summary>
    public class BeginnerLoginBonusNotification : LocalNotification<BeginnerLoginBonusNotification>
    {
        /// <summary>
        /// 未受取報酬があるかを取得する
        /// </summary>
        /// <value>未受取報酬があるか。</value>
        public bool Required;

        /// <summary>
        /// The PlayerPrefs key for this notification's stored registration. With "Count" appended,
        /// it is also the key for its fired counter.
        /// </summary>
        protected override string mCachedKey { get { return "_BeginnerLoginBonusNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.BeginnerLoginBonusRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                // A missing "hours" or "time" gives DateTime.MinValue. That fails the base check
                // that the fire date lies in the future, so nothing is scheduled.
                if (mSetting ["hours"] == null || mSetting ["time"] == null) return DateTime.MinValue;

                // This is not the current time but the current time shifted by "hours". For
                // example, at 10:00 with hours 30, now becomes 16:00 on the next day.
                DateTime now = DateTime.Now.AddHours(mSetting ["hours"].AsDouble);
                // Only the hour, minute and second of the parsed value are used below; its date
                // part is discarded. Text that DateTime.Parse cannot read throws.
                DateTime settingTime = DateTime.Parse(mSetting ["time"].Value);
                DateTime fireDate = new DateTime(now.Year, now.Month, now.Day, settingTime.Hour, settingTime.Minute,
                                                 settingTime.Second);

                // This keeps the result at least "hours" after the real current time. Continuing
                // the example: with time "20:00", the next day at 20:00 stands. With "12:00",
                // 12:00 is before 16:00, so it becomes 12:00 the day after.
                if (fireDate < now) fireDate = fireDate.AddDays(1);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "初心者ログボ訴求通知すべきか確認...";
                bool requiredResult = true;

                // Required is a public field that defaults to false. Unless a caller sets it
                // before RegisterIfRequired, nothing is scheduled, and the base checks are then
                // skipped.
                if (Required == false) {
                    logStr += "未受取報酬がないため通知しない";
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
