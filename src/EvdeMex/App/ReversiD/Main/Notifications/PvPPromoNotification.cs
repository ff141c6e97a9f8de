/*
 * Schedules a local reminder for the daily battle campaign, built from static PvP promo settings.
 * The fire date is always tomorrow at the configured clock time. The reminder is required only
 * once first play is completed and the base class check passes.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public class PvPPromoNotification : LocalNotification<PvPPromoNotification>
	{
		protected override string mCachedKey { get { return "_PvPPromoNotification_"; } }

		protected override SimpleJSON.JSONNode mSetting { get { return StaticData.Instance.PvPPromoRemindSetting; } }

		protected override System.DateTime mFireDate {
			get {
				// DateTime.MinValue is returned in place of a date when the "time" key is absent.
				if (mSetting ["time"] == null) {
					return System.DateTime.MinValue;
				}
				System.DateTime time = System.DateTime.Parse (mSetting ["time"].Value);
				// Only the hour, minute and second of the parsed value are used, so any date part
				// in "time" is ignored. For example, "21:00" fires at 21:00 tomorrow.
				System.DateTime fireDate = System.DateTime.Today.AddDays (1).Add (new System.TimeSpan (time.Hour, time.Minute, time.Second));
				return fireDate;
			}
		}

		protected override bool mRequired {
			get { 
				var prefix = "毎日対戦キャンペーン開始通知すべきか確認...";
				var required = true;
				if (FirstPlayHelper.Status != FirstPlayStatus.COMPLETED) {
					prefix += "ファーストプレイが完了していないため通知しない";
					required = false;
				} else if (!base.mRequired) {
					prefix += "スタティックデータが不正なため通知できない";
					required = false;
				}
				return required;
			}
		}
	}
}
