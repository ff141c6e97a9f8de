/*
 * Reads how many notifications are set and the allowed maximum, then derives the remaining count
 * and a limit flag.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 通知可能カード設定情報モデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class NotificationStatusModel : AppModel, INotificationStatus
	{
		public int SetCount { get; private set; }
		public int LimitCount { get; private set; }
		public int RestCount
		{
			get
			{
				// Goes negative when more notifications are set than the limit allows.
				return this.LimitCount - this.SetCount;
			}
		}
		public bool IsLimit { get; private set; }

		public NotificationStatusModel(JSONNode jsonNode)
		{
			this.Parse(jsonNode);
		}

		private void Parse(JSONNode node)
		{
			this.SetCount = ParseJSONValue<int>(node, "notification_set_count", 0);
			this.LimitCount = ParseJSONValue<int>(node, "notification_limit_count", 0);
			// Computed once at parse time. A limit of 5 with 5 set gives 0 and true, and missing
			// keys also give 0 and true.
			this.IsLimit = this.RestCount <= 0;
		}
	}
}
