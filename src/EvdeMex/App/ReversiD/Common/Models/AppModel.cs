/*
 * Holds process-wide application settings and derives API hosts and subdomain names from AppMode
 * and ServerType. It also compares dotted version strings to decide whether an update is forced or
 * optional, and offers readers that pull typed values and enum names out of SimpleJSON nodes with
 * defaults. ApplicationSettings is all static state: AppMode and ServerType must be set before
 * UpdateAPIModeInstance and UpdateSubDomainString run, since both read them once and store the
 * result. ListEnumerator walks a List by index for non-generic enumeration.
 */
using System;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Models
{
    public class ApplicationSettings
    {
        public static APIMode APIMode;

        public static Essentials.AppMode AppMode = Essentials.AppMode.PRODUCT;

        public static Essentials.ServerType ServerType = Essentials.ServerType.QA1;

        public static string ApiSubDomain;

        public static string MatchSubDomain;

        public static string ExtSubDomain;

        public static Essentials.GameMode GameMode;

        public static bool IsGameModeUnknown { get { return GameMode == Essentials.GameMode.UNKNOWN; } }

        public static bool IsGameModeQuest { get { return GameMode == Essentials.GameMode.QUEST; } }

        public static bool IsGameModePvP { get { return GameMode == Essentials.GameMode.PVP; } }

        public static bool IsGameModeFirstPlay { get { return GameMode == Essentials.GameMode.FIRST_PLAY; } }

        public static bool IsGameModeHowToBattle { get { return GameMode == Essentials.GameMode.HOW_TO_BATTLE; } }

        public static TabContent StartedTabContent = TabContent.PVP_BATTLE;

        public ApplicationSettings()
        {
        }

        /// <summary>
        /// Unknown and account-less modes get fixed hosts with false for the first flag. Every
        /// other mode reads the host from the REVERSID_SERVER environment variable, falls back to a
        /// built-in default, and uses that host for both addresses.
        /// </summary>
        public static void UpdateAPIModeInstance()
        {
            switch (AppMode)
            {
                case Essentials.AppMode.UNKNOWN:
                case Essentials.AppMode.WITHOUT_ACCOUNT:
                    APIMode = new APIMode(AppMode, "https://exmaple.com/xxx", "https://exmaple.com/xxx", false, true);
                    break;

                default:
                    string host = Environment.GetEnvironmentVariable("REVERSID_SERVER") ?? "http://lb.reversi-server.example/reversi";
                    APIMode = new APIMode(AppMode, host, host, true, true);
                    break;
            }
        }

        /// <summary>
        /// DEVELOPMENT prefixes the lowered server type and a hyphen: QA1 gives "qa1-api",
        /// "qa1-match" and "qa1-ext". PRODUCT gives plain "api", "match" and "ext", as does any
        /// mode not listed.
        /// </summary>
        public static void UpdateSubDomainString()
        {
            string subDomain = string.Empty;
            switch (AppMode)
            {
                case Essentials.AppMode.UNKNOWN:
                case Essentials.AppMode.WITHOUT_ACCOUNT:
                    subDomain = "xxx";
                    break;

                case Essentials.AppMode.DEVELOPMENT:
                    subDomain = ServerType.ToString().ToLowerInvariant() + "-";
                    break;

                case Essentials.AppMode.PRODUCT:
                    subDomain = string.Empty;
                    break;
            }

            ApiSubDomain = subDomain + "api";
            MatchSubDomain = subDomain + "match";
            ExtSubDomain = subDomain + "ext";
        }
    }

    public static class ApplicationUpdateChecker
    {
        public const string FIRST_OFFICIAL_VERSION = "1.0.2";

        public const string MINIMUM_OFFICIAL_VERSION = "1.0.0";

        public static bool IsOfficialVersion
        {
            // Compares a fixed version against MINIMUM_OFFICIAL_VERSION. With the values as
            // written, the first parts already differ upward, so this is true and
            // IsFirstOfficialUpdate returns false.
            get { return (Compare("2.9.4", MINIMUM_OFFICIAL_VERSION) != -1) ? true : false; }
        }

        public static bool IsFirstOfficialUpdate(string required, string latest)
        {
            if (IsOfficialVersion == true)
            {
                return false;
            }
            return (Compare(required, MINIMUM_OFFICIAL_VERSION) != -1) ? true : false;
        }

        public static bool InReview(string current, string latest)
        {
            // True only when current is strictly newer than latest.
            return Compare(current, latest) == 1;
        }

        /// <summary>
        /// Forced update wins over manual: current 1.2 with required 1.3 gives FORCE_UPDATE
        /// whatever latest is. Current 1.4 with required 1.3 and latest 1.5 gives MANUAL_UPDATE,
        /// and an equal or newer current gives NONE.
        /// </summary>
        public static Essentials.ApplicationUpdateStatus Check(string current, string required, string latest)
        {
            Essentials.ApplicationUpdateStatus status = Essentials.ApplicationUpdateStatus.NONE;

            if (Compare(current, required) == -1)
            {
                status = Essentials.ApplicationUpdateStatus.FORCE_UPDATE;
            }
            else if (Compare(current, latest) == -1)
            {
                status = Essentials.ApplicationUpdateStatus.MANUAL_UPDATE;
            }

            return status;
        }

        /// <summary>
        /// Returns -1, 0 or 1 by comparing the first three dot-separated parts as integers, so
        /// "1.10" is newer than "1.9" and "1.2" equals "1.2.0". A non-numeric part makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private static int Compare(string current, string target)
        {
            var baseAry = NormalizeVersionArray(current.Split('.'));
            var checkAry = NormalizeVersionArray(target.Split('.'));

            for (int i = 0; i < 3; i++)
            {
                if (Convert.ToInt32(baseAry[i]) < Convert.ToInt32(checkAry[i])) return -1;
                if (Convert.ToInt32(baseAry[i]) > Convert.ToInt32(checkAry[i])) return 1;
            }
            return 0;
        }

        private static System.Collections.Generic.List<string> NormalizeVersionArray(string[] ary)
        {
            System.Collections.Generic.List<string> returnValue = new System.Collections.Generic.List<string>(ary);

            if (returnValue.Count < 3)
            {
                int missingCount = (3 - returnValue.Count);
                for (var i = 0; i < missingCount; i++)
                {
                    returnValue.Add("0");
                }
            }
            else if (returnValue.Count > 3)
            {
                returnValue.RemoveRange(3, (returnValue.Count - 3));
            }

            return returnValue;
        }
    }

    public class AppModel
    {
        public AppModel()
        {
        }

        public static bool ValidateJSONValue(JSONNode jsonNode, string key)
        {
            // The key counts as absent when the node's indexer returns something that compares
            // equal to null.
            if (key == null || jsonNode == null || jsonNode[key] == null)
            {
                return false;
            }
            return true;
        }

        public static T ParseJSONValue<T>(JSONNode jsonNode, string key, T defaultValue)
        {
            if (!ValidateJSONValue(jsonNode, key))
            {
                return defaultValue;
            }
            // Converts the raw text with the invariant culture, so "3.5" reads as 3.5 on any
            // locale. Text that doesn't convert throws rather than falling back to the default.
            return (T)Convert.ChangeType(jsonNode[key].Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ParseJSONValue(JSONNode jsonNode, string key, string defaultValue)
        {
            return ParseJSONValue<string>(jsonNode, key, defaultValue);
        }

        public static T ParseJSONValue<T>(JSONNode jsonNode, string key)
        {
            return ParseJSONValue(jsonNode, key, default(T));
        }

        public static T ParseEnum<T>(JSONNode jsonNode, string key, T defaultValue)
        {
            // When the key is missing, the default's own name is parsed back, so the default is
            // returned.
            string value = ParseJSONValue(jsonNode, key, defaultValue.ToString());
            return ParseEnum(value, defaultValue);
        }

        public static T ParseEnum<T>(string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                // The text is upper-cased first, so "pvp" finds a member named PVP; a name that
                // doesn't parse is caught and replaced by the default.
                T result = (T)Enum.Parse(typeof(T), value.ToUpperInvariant());
                return result;
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// The type list enumerator.
    /// </summary>
    public class ListEnumerator<T> : System.Collections.IEnumerator
    {
        #region variables
        private System.Collections.Generic.List<T> mList;
        private int mIndex;
        #endregion variables

        /// <summary>
        /// Initializes a new instance of the <see cref="ListEnumerator{T}"/> class.
        /// </summary>
        /// <param name='list'>
        /// List.
        /// </param>
        public ListEnumerator(System.Collections.Generic.List<T> list)
        {
            mList = list;
            // Starts before the first element; Current is valid only after MoveNext has returned
            // true.
            mIndex = -1;
        }

        #region override
        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>
        /// The current.
        /// </value>
        public object Current
        {
            get
            {
                // Reading before the first MoveNext or after the end throws
                // ArgumentOutOfRangeException from the list indexer.
                return (mList[mIndex]);
            }
        }

        /// <summary>
        /// Moves the next.
        /// </summary>
        /// <returns>
        /// The next.
        /// </returns>
        public bool MoveNext()
        {
            // The first call moves from -1 to 0 and later calls step by one; an empty list returns
            // false at once.
            if (mIndex < 0)
            {
                mIndex = 0;
            }
            else
            {
                ++mIndex;
            }

            if (mIndex >= (mList.Count))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            mIndex = -1;
        }
        #endregion override
    }
}
