/*
 * Reads a card plus the time its notification was set; a missing, zero or negative set_time means
 * no notification is registered.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 通知可能カード情報モデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class NotificationCardModel : MutableCardModel, INotificationCard
	{
		public double SetNotificationTime { get; set; }

		public bool IsNotificationRegistered
		{
			get { return this.SetNotificationTime > 0; }
		}

		public NotificationCardModel(JSONNode jsonNode)
		{
			this.Parse(jsonNode);
		}

		protected override void Parse(JSONNode json)
		{
			// The base card fields are read first, then the extra set_time value.
			base.Parse(json);
			this.SetNotificationTime = (json["set_time"] != null ? json["set_time"].AsDouble : 0);
		}
	}
}
