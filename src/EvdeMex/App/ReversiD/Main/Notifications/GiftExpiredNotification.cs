/*
 * Schedules a warning about gifts close to expiry. It fires at the configured clock time on the
 * local day before the day that contains ClosestExpireTime. Only the base checks apply, so a
 * warning whose moment has already passed is not scheduled.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// ギフトの期限切れを訴求するローカル通知
    /// </summary>
    public class GiftExpiredNotification : LocalNotification<GiftExpiredNotification>
    {
        /// <summary>
        /// 最も近い受取期限日時を取得する
        /// </summary>
        /// <value>最も近い受取期限日時。</value>
        public double ClosestExpireTime { get; set; }

        protected override string mCachedKey { get { return "_GiftExpiredNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.GiftExpiredRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                // Without "time" the fire date is DateTime.MinValue, and the base check rejects
                // it.
                if (mSetting ["time"] == null) return DateTime.MinValue;

                // The conversion to local time happens before Date is taken, so day boundaries are
                // local midnights. For example, an expiry at 00:30 local on the 10th with time
                // "12:00" fires on the 9th at 12:00, only about 12.5 hours ahead.
                DateTime closestExpireDate = DateTimeUtils.FromUnixTime(ClosestExpireTime).ToLocalTime();
                TimeSpan settingTime = TimeSpan.Parse(mSetting ["time"].Value);
                // Assumes ClosestExpireTime has been set by a caller. It defaults to 0, which puts
                // the fire date in the past, so nothing would be scheduled.
                DateTime fireDate = closestExpireDate.Date.AddDays(-1).Add(settingTime);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "ギフトボックス未受取を通知すべきか確認...";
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
