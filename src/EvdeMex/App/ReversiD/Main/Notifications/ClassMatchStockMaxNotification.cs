/*
 * Schedules a notice that stocked class match win rewards have reached their limit. It registers
 * only when StockReward is at least the configured "stock_max_count" and the base checks pass. The
 * fire time is today at the configured clock time, so once that time has passed today nothing is
 * scheduled.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// クラスマッチ勝利報酬ストック上限通知
    /// </summary>
    public class ClassMatchStockMaxNotification : LocalNotification<ClassMatchStockMaxNotification>
    {
        /// <summary>
        /// Set by a caller before RegisterIfRequired. It is compared against the configured
        /// maximum.
        /// </summary>
        public int StockReward { get; set; }

        protected override string mCachedKey { get { return "_ClassMatchStockMaxNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.ClassMatchStockMaxRemindSetting; } }

        protected override DateTime mFireDate {
            get {
                if (mSetting ["time"] == null) return DateTime.MinValue;

                TimeSpan settingTime = TimeSpan.Parse(mSetting ["time"].Value);
                // Always today. There is no roll-over to tomorrow when the time has already
                // passed.
                DateTime fireDate = DateTime.Today.Add(settingTime);

                return fireDate;
            }
        }

        protected override bool mRequired {
            get {
                // Returns before the indexer reads below, since they need a setting node.
                if (mSetting == null) return false;

                string logStr = "クラスマッチ勝利報酬ストックMAXを通知すべきか確認...";
                bool requiredResult = true;
                // The configured value is read as a float and truncated, so 10.9 gives 10. A
                // missing key makes the limit int.MaxValue, so only a StockReward of int.MaxValue
                // could qualify.
                int maxStockCount = mSetting ["stock_max_count"] == null ? int.MaxValue : (int)mSetting ["stock_max_count"].AsFloat;

                if (base.mRequired == false) {
                    logStr += "スタティックデータが不正 or 通知日が過去のため通知できない";
                    requiredResult = false;
                } else if (StockReward < maxStockCount) {
                    logStr += "ストック報酬がMAXに達していないため通知しない " + StockReward + "/" + maxStockCount;
                    requiredResult = false;
                }

                return requiredResult;
            }
        }
    }
}
