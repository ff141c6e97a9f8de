/*
 * Schedules season-end reminders through several instances told apart by an index. Each instance
 * reads its own element of the settings array and keeps its own storage key, while all share the
 * static ToTime. The fire time is the configured clock time, a configured number of days before
 * the local date of ToTime minus 1000. Registration also requires LiliaNavHelper.IsAllCompleted.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    public class OthellotoSeasonNotification : LocalNotification<OthellotoSeasonNotification>
    {
        /// <summary>
        /// Index -1 makes mSetting null, so an instance built this way, as Instance builds it
        /// through new T(), never schedules.
        /// </summary>
        public OthellotoSeasonNotification() : this(-1)
        {
        }

        public OthellotoSeasonNotification(int index)
        {
            // The index selects the settings element and is part of the storage key.
            m_Index = index;
        }

        /// <summary>
        /// Static, so one value is shared by every instance. It must be set before registering.
        /// </summary>
        public static double ToTime { get; set; }

        /// <summary>
        /// For example, index 1 gives "_OthellotoSeasonNotification_1_", and its fired counter key
        /// appends "Count".
        /// </summary>
        protected override string mCachedKey { get { return "_OthellotoSeasonNotification_" + m_Index + "_"; } }

        protected override JSONNode mSetting {
            get {
                JSONArray jsonArray = StaticData.Instance.OthellotoSeasonRemindSettings;

                // A missing array or an index outside it gives null, which fails the base check.
                if (jsonArray == null || m_Index < 0 || m_Index >= jsonArray.Count) return null;

                return jsonArray [m_Index];
            }
        }

        protected override DateTime mFireDate {
            get {
                if (mSetting ["days"] == null || mSetting ["time"] == null) return DateTime.MinValue;

                double addDays = mSetting ["days"].AsDouble;
                // Subtracting 1000 before conversion means a ToTime exactly at a local midnight
                // falls on the previous date.
                DateTime seasonDateTime = DateTimeUtils.FromUnixTime((ToTime - 1000)).ToLocalTime();
                TimeSpan settingTime = TimeSpan.Parse(mSetting ["time"].Value);
                // For example, days 3 and time "20:00" with a season ending on the 15th fires on
                // the 12th at 20:00. Because AddDays takes a double, days 0.5 shifts the date back
                // 12 hours.
                DateTime fireDate = seasonDateTime.Date.AddDays(-addDays).Add(settingTime);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "確認是否應預告通知奧賽羅機結束....";
                bool requiredResult = true;

                // The guide check comes first, so the settings are checked only after the guide is
                // complete.
                if (LiliaNavHelper.IsAllCompleted == false) {
                    logStr += "由於未完成莉莉亞導引而不做通知";
                    requiredResult = false;
                } else if (base.mRequired == false) {
                    logStr += "由於靜態資料不正確而無法通知";
                    requiredResult = false;
                }

                return requiredResult;
            }
        }

        private int m_Index;
    }
}
