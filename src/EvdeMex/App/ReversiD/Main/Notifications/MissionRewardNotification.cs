/*
 * Schedules a reminder about unclaimed mission rewards at the configured clock time today. It
 * registers only when a caller has set Required and the base checks pass. If that time has already
 * passed today, the base check rejects it.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// ミッション未受取を促進するローカル通知
    /// </summary>
    public class MissionRewardNotification : LocalNotification<MissionRewardNotification>
    {
        /// <summary>
        /// 未受取報酬を取得する
        /// </summary>
        /// <value>未受取報酬の値。</value>
        public bool Required;

        /// <summary>
        /// ローカル通知のキー
        /// </summary>
        protected override string mCachedKey { get { return "_MissionRewardNotification_"; } }

        /// <summary>
        /// A null setting fails the base check, and the indexers in mFireDate are not reached.
        /// </summary>
        protected override JSONNode mSetting { get { return StaticData.Instance.MissionRewardRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                if (mSetting ["time"] == null) return DateTime.MinValue;
                
                // The date part of the parsed value is ignored; only hour, minute and second are
                // used.
                DateTime settingTime = DateTime.Parse(mSetting ["time"].Value);
                // There is no roll-over. For example, with time "21:00", registering at 22:00
                // yields 21:00 today, which is past, so nothing is scheduled.
                DateTime fireDate = DateTime.Today.Add(new TimeSpan(settingTime.Hour, settingTime.Minute, settingTime.Second));

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                string logStr = "ミッション未受取報酬を通知すべきか確認...";
                bool requiredResult = true;

                // Required defaults to false. A caller must set it before RegisterIfRequired for
                // the base checks to run at all.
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
