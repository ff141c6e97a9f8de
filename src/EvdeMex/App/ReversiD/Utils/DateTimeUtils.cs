/*
 * Converts between DateTime values, millisecond Unix times and display text. Most methods take
 * times as milliseconds since the UTC epoch. FromUnixTime turns such a value into a UTC DateTime,
 * which the Format methods can shift to local time and render; ToUtcUnixTime and
 * ToUtcUnixTimeFromString go the other way. The parse and epoch conversions fall back to 0
 * milliseconds or INVALID_DATETIME instead of throwing. The remaining methods test periods and
 * build remaining-time, elapsed-time and span strings from the difference of two millisecond
 * values.
 */
using System;

namespace EvdeMex.App.ReversiD.Utils
{
    /// <summary>
    /// 日付処理関連Utilクラス
    /// </summary>
    public class DateTimeUtils
    {
        /// <summary>
        /// 日付フォーマット
        /// </summary>
        public const string FORMAT_DAY = "yyyy/MM/dd";

        /// <summary>
        /// 日付フォーマット
        /// </summary>
        public const string FORMAT_MM_DD_HH_MM_SS = "MM/dd HH:mm:ss";

        /// <summary>
        /// 日付フォーマット
        /// </summary>
        public const string FORMAT_24_TIMES_SHORT = "yyyy/MM/dd HH:mm";

        /// <summary>
        /// 日付フォーマット
        /// </summary>
        public const string FORMAT_24_TIMES_LONG = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// UnixEpock
        /// </summary>
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// UnixTime変換失敗の際のデフォルト値
        /// </summary>
        public static readonly DateTime INVALID_DATETIME = new DateTime(0);

        /// <summary>
        /// DateTimeをUnixTime（ミリ秒）に変換
        /// </summary>
        public static double ToUtcUnixTime(DateTime dateTime)
        {
            // A DateTime of Unspecified kind is treated as local here. The span is then taken in
            // whole and fractional seconds and scaled, so one second after the epoch gives 1000.
            dateTime = dateTime.ToUniversalTime();
            TimeSpan span = dateTime.Subtract(UnixEpoch);
            return span.TotalSeconds * 1000;
        }


        public static double ToUtcUnixTimeFromString(string date, string offset = "+09:00")
        {
            if (date == null)
            {
                return 0;
            }
            try
            {
                // The offset text is appended to the date before parsing, so the date must not
                // carry its own offset. Parsing uses the current culture. Null and unparseable
                // text both give 0, which is the same value as the epoch.
                DateTime dt = DateTime.Parse(date + offset);

                return ToUtcUnixTime(dt);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// UnixTimeからDateTimeに変換
        /// </summary>
        public static DateTime FromUnixTime(double milliSeconds)
        {
            try
            {
                DateTime dt = UnixEpoch;
                // Works in seconds with a fraction. A value outside DateTime's range throws inside
                // AddSeconds and is turned into INVALID_DATETIME. The result has Utc kind, taken
                // from UnixEpoch.
                return dt.AddSeconds(milliSeconds / 1000);
            }

            catch (Exception)
            {
            }
            return INVALID_DATETIME;
        }

        public static DateTime ToJapaneaseDateTime(double unixtime)
        {
            // Moves the UTC result forward by eight hours; the Kind stays Utc.
            return FromUnixTime(unixtime).AddHours(8);
        }


        /// <summary>
        /// UnixTimeから日付フォーマットのStringに変換
        /// </summary>
        /// <param name="format">指定しない場合はyyyy/MM/ddがデフォルト</param>
        public static string FormatFromUnixTime(double milliSeconds, bool toLocal = true, string format = FORMAT_DAY)
        {
            DateTime dateTime = FromUnixTime(milliSeconds);
            if (toLocal)
            {
                // Formatting uses the current culture; without toLocal, the UTC clock time is
                // shown.
                dateTime = dateTime.ToLocalTime();
            }
            return dateTime.ToString(format);
        }

        /// <summary>
        /// UnixTimeから日付フォーマットのStringに変換
        /// </summary>
        public static string Format24LongFromUnixTime(double milliSeconds , bool toLocal = true)
        {
            return FormatFromUnixTime(milliSeconds, toLocal, FORMAT_24_TIMES_LONG);
        }

        public static string Format24ShortFromUnixTime(double milliSeconds, bool toLocal = true)
        {
            return FormatFromUnixTime(milliSeconds, toLocal, FORMAT_24_TIMES_SHORT);
        }

        /// <summary>
        /// 期間中かどうか
        /// 指定時間の場合 Fromのみ判定可能
        /// to = -1で無期限
        /// </summary>
        public static bool IsDuration(double now, double from, double to)
        {
            // from is inclusive and to is exclusive, and a negative to means no end. With from 5
            // and to 10, now 5 is inside and now 10 is not.
            bool result1 = (now >= from);
            bool result2 = (to < 0 || now < to);

            bool result = result1 && result2;
            return result;
        }

        public static bool IsDuration(double now, string from, string to)
        {
            if ((from == null) || (to == null))
            {
                return false;
            }
            // Both ends are read with the default +09:00 offset. An unparseable from becomes 0 and
            // so has always passed. An unparseable to also becomes 0 and makes the result false
            // for any non-negative now.
            double utcFrom = ToUtcUnixTimeFromString(from);
            double utcTo = ToUtcUnixTimeFromString(to);
            return IsDuration(now, utcFrom, utcTo);
        }

        /// <summary>
        /// 指定した2つのミリ秒時間のDateが
        /// 同じかどうか比較
        /// </summary>
        public static bool IsSameLocalDate(double milliSeconds_1, double milliSeconds_2)
        {
            DateTime date1 = FromUnixTime(milliSeconds_1).ToLocalTime();
            DateTime date2 = FromUnixTime(milliSeconds_2).ToLocalTime();

            if ((date1 == INVALID_DATETIME) || (date2 == INVALID_DATETIME))
            {
                return false;
            }

            // After both values are moved to local time, their dates are compared as short date
            // strings in the current culture.
            return (date1.ToShortDateString() == date2.ToShortDateString());
        }

        /// <summary>
        /// 前回から何日経っているか
        /// </summary>
        public static int GetViaDaysByJapan(double from, double current)
        {
            // Only the earlier time is cut back to midnight, so the result counts day boundaries
            // crossed on the shifted clock. From 23:00 to 01:00 the next day spans 25 hours from
            // that midnight, which gives 1.
            TimeSpan viaTimeSpan = ToJapaneaseDateTime(current) - ToJapaneaseDateTime(from).Date;
            return viaTimeSpan.Days;
        }

        /// <summary>
        /// 現在からの残り時間を返す
        /// </summary>
        public static string RestTime(double from, double to, bool isDetail = false)
        {
            // A negative to means no end and gives empty text.
            if (to < 0)
            {
                return string.Empty;
            }

            double milliSeconds = to - from;
            if (milliSeconds <= 0)
            {
                return "終了";
            }

            TimeSpan ts;
            try
            {
                // A span too large for TimeSpan makes FromMilliseconds throw, and that is reported
                // as the error text.
                ts = TimeSpan.FromMilliseconds(milliSeconds);
            }
            catch (Exception)
            {
                return "エラー";
            }

            int days = ts.Days;
            int hours = ts.Hours;
            int minutes = ts.Minutes;
            int seconds = ts.Seconds;

            string str = null;
            // Only the largest nonzero unit is shown, and isDetail appends the smaller units. With
            // 90 minutes left, the hour branch runs and, with isDetail, gives "剩餘1小時30分0秒".
            if (days >= 1)
            {
                return "剩餘" + days + "天以上";
            }
            else if (days == 0 && hours > 0)
            {
                str = "剩餘" + hours + "小時";
                if (isDetail)
                {
                    str += minutes + "分" + seconds + "秒";
                }
                return str;
            }
            else if (days == 0 && hours == 0 && minutes > 0)
            {
                str = "剩餘" + minutes + "分";
                if (isDetail)
                {
                    str += seconds + "秒";
                }
                return str;
            }
            else
            {
                // Under a minute, the seconds are shown only with isDetail; otherwise a fixed text
                // is returned.
                if (isDetail)
                {
                    str = "剩餘" + seconds + "秒";
                }
                else
                {
                    str = "即將結束";
                }
                return str;
            }
        }

        public static string Span(double from, double to)
        {
            double milliSeconds = to - from;
            if (milliSeconds <= 0)
            {
                // A non-positive span gives null, not empty text.
                return null;
            }

            TimeSpan ts = System.TimeSpan.FromMilliseconds(milliSeconds);
            // Using TotalHours lets the hour field go past 24, so 26 hours 5 minutes 3 seconds
            // gives "26:05:03".
            int hours = (int)ts.TotalHours;
            int minutes = ts.Minutes;
            int seconds = ts.Seconds;

            string str = null;

            if (hours > 0)
            {
                str = string.Format("{0,0:D2}:{1,0:D2}:{2,0:D2}", hours, minutes, seconds);
            }
            else
            {
                // Below one hour, the minutes come from TotalMinutes, so 125000 ms gives "02:05".
                minutes = (int)ts.TotalMinutes;
                seconds = ts.Seconds;
                str = string.Format("{0,0:D2}:{1,0:D2}", minutes, seconds);
            }

            return str;
        }

        public static string ViaTime(double now, double from)
        {
            double milliSeconds = now - from;
            if (milliSeconds <= 0)
            {
                return "";
            }

            //何日前か
            var viaDays = Math.Round(milliSeconds / (1000 * 60 * 60 * 24));
            // Math.Round rounds half to even here, and only a rounded count above 1 is shown as
            // days. 1.6 days gives 2 days, while 1.4 days rounds to 1 and falls through to hours,
            // giving 34 hours.
            if (viaDays > 1)
            {
                return "" + viaDays + "天前";
            }

            //何時間か
            var viaHours = milliSeconds / (1000 * 60 * 60);
            if (viaHours > 1)
            {
                return "" + Math.Round(viaHours) + "小時前";
            }
            var viaMin = Math.Round(milliSeconds / (1000 * 60));
            // A span just under an hour can round up to 60 minutes, which is shown as one hour.
            if (viaMin == 60)
            {
                return "1小時前";
            }
            if (viaMin > 0)
            {
                return "" + viaMin + "分前";
            }
            // Spans of at most half a minute round to 0 minutes and give the just-now text.
            return "剛剛";
        }

        /// <summary>
        /// デュレーション表記を作成
        /// </summary>
        public static string CreateDurationText(double toTime, string title = "開放時間")
        {
            //無制限
            if (toTime < 0)
            {
                // The title is kept even when it is empty, unlike in the dated text below.
                return title + ":無期限";
            }

            // One second is taken off so that an exclusive end shows its last included second: an
            // end of 12:00:00 prints as 11:59:59, in local time.
            string toTimeStr = Format24LongFromUnixTime(toTime - 1000);
            if (string.IsNullOrEmpty(title))
            {
                return toTimeStr + "截止";
            }

            return title + ":" + toTimeStr + "截止";
        }
    }
}
