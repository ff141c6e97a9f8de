/*
 * Base class for the local notifications. Each subclass supplies a storage key, a JSON setting
 * node, a fire date and optional extra conditions. RegisterIfRequired checks mRequired and the
 * fired-count limit, then schedules through AndroidNotificationManager with a delay in seconds. It
 * stores the returned id and the fire date as JSON in PlayerPrefs under mCachedKey. Unregister
 * reads that record back, cancels by id, increments a fired counter when the fire date has passed,
 * and deletes the record. The counter, kept under mCachedKey plus "Count", is what mLimitCount is
 * compared with.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// The new() constraint lets Instance create the shared T itself.
    /// </summary>
    public class LocalNotification<T> : ILocalNotification where T : new()
    {
        private const string COUNT_KEY = "Count";
        /// <summary>
        /// Static per closed generic type, so each LocalNotification&lt;X&gt; holds its own
        /// instance.
        /// </summary>
        private static T mInstance = default(T);

        public LocalNotification()
        {
        }

        public static T Instance {
            get {
                // Created on first access with T's parameterless constructor.
                if (mInstance == null) mInstance = new T();
                return mInstance;
            }
        }

        /// <summary>
        /// Null by default. A subclass that does not override this fails mRequired and never
        /// schedules.
        /// </summary>
        protected virtual string mCachedKey { get { return null; } }

        protected virtual JSONNode mSetting { get { return null; } }

        protected virtual DateTime mFireDate { get { return DateTime.MinValue; } }

        protected virtual string mMessage {
            get {
                // A missing "message" gives an empty string, which mRequired rejects.
                return mSetting ["message"] == null ? string.Empty : mSetting ["message"].Value;
            }
        }

        /// <summary>
        /// Read as a float and truncated. When the value is missing or 0, IsOverLimitCount never
        /// reports the limit as reached.
        /// </summary>
        protected virtual int mLimitCount { get { return mSetting ["count"] == null ? 0 : (int)mSetting ["count"].AsFloat; } }

        /// <summary>
        /// Empty when "push_id" is missing. LocalNotificationHelper sends a read report only for a
        /// non-empty id.
        /// </summary>
        protected virtual string mPushId { get { return mSetting ["push_id"] == null ? string.Empty : mSetting ["push_id"].Value; } }

        public string pushId { get { return mPushId; } }

        protected virtual bool mRequired {
            get {
                // Because && short-circuits, a null setting or key stops evaluation before
                // mFireDate and mMessage index into the setting node.
                return mSetting != null && mCachedKey != null && mFireDate > DateTime.Now && !string.IsNullOrEmpty(mMessage);
            }
        }

        public void RegisterIfRequired()
        {
            // The fired-count limit is checked only when mRequired already holds.
            if (mRequired == false || IsOverLimitCount()) return;

            var info = new RegisteredInfo();
            info.fireDate = mFireDate;
            // The delay is truncated to whole seconds. For example, a fire date 90.7 seconds away
            // gives 90.
            int secondsFromNow = (int) (mFireDate - DateTime.Now).TotalSeconds;
       
            int id = AndroidNotificationManager.instance.ScheduleLocalNotification("逆轉奧賽羅尼亞", mMessage,
                                                                                   secondsFromNow);
            // The scheduling id is kept as text so Unregister can cancel this notification later.
            info.data = id.ToString();
            // This overwrites any earlier record under the same key. Registering again without
            // Unregister loses the earlier id.
            SaveRegisteredInfo(info);
        }

        public bool Unregister()
        {
            var info = LoadRegisteredInfo();
            // With no record loaded, nothing is cancelled, counted or deleted, and the result is
            // false.
            if (info == null) return false;

            try {
                // A parse or cancel failure is swallowed, so counting and key deletion still run.
                int id = int.Parse(info.data);
                AndroidNotificationManager.instance.CancelLocalNotification(id, true);
            } catch (Exception) {
                
            }

            // A fire date already in the past counts as fired. For example, a record for 20:00
            // unregistered at 21:00 returns true and adds 1 to the counter; unregistered at 19:00
            // it returns false.
            bool result = info.fireDate.CompareTo(DateTime.Now) < 0;
            if (result) {
                SaveFiredCount(LoadFiredCount() + 1);
            }

            // 解除した
            PlayerPrefs.DeleteKey(mCachedKey);

            return result;
        }

        private void SaveRegisteredInfo(RegisteredInfo info)
        {
            string json = JsonUtility.ToJson(info);

            PlayerPrefs.SetString(mCachedKey, json);
        }

        private RegisteredInfo LoadRegisteredInfo()
        {
            string json = PlayerPrefs.GetString(mCachedKey, string.Empty);
            var info = JsonUtility.FromJson<RegisteredInfo>(json);
            return info;
        }

        private void SaveFiredCount(int count)
        {
            // For example, "_GiftExpiredNotification_" becomes "_GiftExpiredNotification_Count".
            string key = mCachedKey + COUNT_KEY;
            PlayerPrefs.SetInt(key, count);
        }

        private int LoadFiredCount()
        {
            string key = mCachedKey + COUNT_KEY;
            return PlayerPrefs.GetInt(key, 0);
        }

        private bool IsOverLimitCount()
        {
            int firedCount = LoadFiredCount();

            // A limit of 3 with 3 recorded firings blocks registration. A limit of 0 never blocks.
            return mLimitCount > 0 && mLimitCount <= firedCount;
        }

        /// <summary>
        /// The record saved per notification: the scheduling id in data and the fire date.
        /// </summary>
        public class RegisteredInfo : ISerializationCallbackReceiver
        {
            public string data;

            [SerializeField]
            private string mFireDate;

            /// <summary>
            /// Until set or deserialized, this holds DateTime.MaxValue, which Unregister would
            /// treat as not yet fired.
            /// </summary>
            public DateTime fireDate = DateTime.MaxValue;

            public void OnBeforeSerialize()
            {
                // Copies the date into the serialized string just before JsonUtility writes the
                // fields.
                mFireDate = fireDate.ToString();
            }

            public void OnAfterDeserialize()
            {
                // Runs after JsonUtility has filled mFireDate, and restores the DateTime from that
                // text.
                fireDate = DateTime.Parse(mFireDate);
            }
        }
    }
}
