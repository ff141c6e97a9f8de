/*
 * Schedules a reminder before a class match season ends. It fires at the configured clock time on
 * the local calendar day before the day that contains SeasonBattleToTime. Only the base checks
 * apply, so a reminder whose moment has already passed is not scheduled.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// クラスマッチシーズン終了通知
    /// </summary>
    public class ClassMatchSeasonNotification : LocalNotification<ClassMatchSeasonNotification>
    {
        /// <summary>
        /// A Unix time passed to DateTimeUtils.FromUnixTime. It must be set before
        /// RegisterIfRequired, because the fire date is computed from it.
        /// </summary>
        public double SeasonBattleToTime { get; set; }

        protected override string mCachedKey { get { return "_ClassMatchSeasonNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.ClassMatchSeasonRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                // Without "time" the fire date is DateTime.MinValue, which makes the base check
                // fail.
                if (mSetting ["time"] == null) return DateTime.MinValue;

                DateTime seasonDateTime = DateTimeUtils.FromUnixTime(SeasonBattleToTime).ToLocalTime();
                // TimeSpan.Parse reads "time" as an offset from midnight. For example, "19:00"
                // gives 19 hours, so a season ending on the 15th at 03:00 local time fires on the
                // 14th at 19:00.
                TimeSpan settingTime = TimeSpan.Parse(mSetting ["time"].Value);
                DateTime fireDate = seasonDateTime.Date.AddDays(-1).Add(settingTime);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "クラスマッチシーズン終了を通知すべきか確認...";
                bool requiredResult = true;

                if (base.mRequired == false) {
                    logStr += "スタティックデータが不正 or 通知日が過去のため通知できない";
                    requiredResult = false;
                }

                return requiredResult;
            }
        }
    }
}
