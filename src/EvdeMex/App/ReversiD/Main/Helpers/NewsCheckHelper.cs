/*
 * Decides whether news should be shown by comparing the last time news was shown, kept in user
 * prefs, with two publish times. One is a daily regular time built from static data, the other a
 * fixed special time from static data. News is required when either time lies after the last shown
 * time and before now. SaveDisplayUnixTime records now as the shown time, which turns the check
 * off until the next publish time passes.
 */
using System;
using EvdeMex.App.ReversiD.Utils;

using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers {
    public static class NewsCheckHelper {
        public static void Check(Action<bool> resultCallback) {
            var required = ReqiuredNews;
            // The cache entry is dropped before the callback is invoked.
            if (required) APICacheTable.Unset("NEWS_UPDATE");
            resultCallback(required);
        }

        public static void SaveDisplayUnixTime() {
            UserPrefs.NewsCheckedTime = CurrentUnixTime;
        }

        private static bool ReqiuredNews {
            get { return RequiredRegularNews || RequiredSpecialNews; }
        }

        private static bool RequiredRegularNews {
            get {
                // Example: last shown 07:00, regular time 09:00, now 10:00. Then 07:00 < 09:00 and
                // 09:00 < 10:00, so news is required. After 10:00 is saved, the first test fails
                // until the next day's time.
                var cachedDiff = CachedDisplayUnixTime < TodayRegularNewsUnixTime;
                var regularDiff = TodayRegularNewsUnixTime < CurrentUnixTime;

                return cachedDiff && regularDiff;
            }
        }

        private static bool RequiredSpecialNews {
            get {
                var cachedDiff = CachedDisplayUnixTime < SpecialNewsUnixTime;
                var specialDiff = SpecialNewsUnixTime < CurrentUnixTime;

                return cachedDiff && specialDiff;
            }
        }

        private static double CurrentUnixTime {
            get { return APIClock.Instance.Now; }
        }

        private static double CachedDisplayUnixTime {
            get { return UserPrefs.NewsCheckedTime; }
        }

        private static double TodayRegularNewsUnixTime {
            get {
                // Negative hours switch regular news off. Returning 0 makes cachedDiff false for
                // any stored time of 0 or later.
                if (RegularNewsHours < 0) return 0;
                
                var now = DateTimeUtils.FromUnixTime(CurrentUnixTime);
                now = now.AddHours(8); // 朝8時基準（日本時間）

                // The date is taken from now shifted 8 hours forward. The regular time is that
                // date's midnight plus the configured hours and minutes, converted back to Unix
                // time.
                var base_date = new DateTime(now.Year, now.Month, now.Day);
                var base_time = base_date.AddHours(RegularNewsHours);
                base_time = base_time.AddMinutes(RegularNewsMinutes);

                return DateTimeUtils.ToUtcUnixTime(base_time);
            }
        }

        private static double SpecialNewsUnixTime {
            get { return StaticData.Instance.NewsSpecialShowUnixTime; }
        }

        private static int RegularNewsHours {
            get { return StaticData.Instance.NewsRegularShowTimeHours; }
        }

        private static int RegularNewsMinutes {
            get { return StaticData.Instance.NewsRegularShowTimeMinutes; }
        }

        private static string Format(double unixTime) {
            return DateTimeUtils.Format24LongFromUnixTime(unixTime, true);
        }

        private static void Dump() {
        }
    }
}
