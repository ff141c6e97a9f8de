/*
 * Schedules a reminder about beginner missions in progress. It registers only when a caller has
 * set Required and the base checks pass. It fires at the configured clock time, the configured
 * number of days after today.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// 初心者ミッション訴求のローカル通知
    /// </summary>
    public class MissionBeginnerNotification : LocalNotification<MissionBeginnerNotification>
    {
        /// <summary>
        /// 進行中の初心者ミッションがあるかを取得する
        /// </summary>
        /// <value>進行中の初心者ミッションがあるか。</value>
        public bool Required;

        /// <summary>
        /// Storage key for this notification's record and, with "Count" appended, its fired
        /// counter.
        /// </summary>
        protected override string mCachedKey { get { return "_MissionBeginnerNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.MissionBeginnerRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                // Missing "days" or "time" gives DateTime.MinValue, so the base check fails.
                if (mSetting ["days"] == null || mSetting ["time"] == null) return DateTime.MinValue;

                // "days" is truncated to a whole number. For example, days 2 with time "18:30"
                // fires two days from today at 18:30. With days 0, it fires today only if 18:30 is
                // still ahead.
                int addDays = (int)mSetting ["days"].AsDouble;
                TimeSpan settingTime = TimeSpan.Parse(mSetting ["time"].Value);
                DateTime fireDate = DateTime.Today.AddDays(addDays).Add(settingTime);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "初心者ミッション訴求を通知すべきか確認...";
                bool requiredResult = true;

                // Required defaults to false, so nothing is scheduled unless a caller sets it.
                if (Required == false) {
                    logStr += "ミッション画面を一度も表示していない or 初心者ミッションが完了しているため通知しない";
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
