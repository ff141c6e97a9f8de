/*
 * Describes one event tied to a notification, reading its type, text, link and end time. For store
 * and coin event types, it also builds the matching shop or coin model from the same node.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 通知タイミングイベントモデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class NotificationEventModel : AppModel, INotificationEvent
	{
		public NotificationEventTypes NotificationEventType { get; private set; }
		public string Text { get; private set; }
		public string Link { get; private set; }
		public double ToTime { get; private set; }
		public ShopItemCardModel ShopItemCard { get; private set; }
		public ShopItemEventModel ShopItemEvent { get; private set; }
		public EventCoinModel EventCoin { get; private set; }

		public NotificationEventModel(JSONNode jsonNode)
		{
			this.Parse(jsonNode);
		}

		private void Parse(JSONNode node)
		{
			// Falls back to NONE, which the switch leaves without any sub-model.
			this.NotificationEventType = ParseEnum(node, "event_type", NotificationEventTypes.NONE);
			this.Text = ParseJSONValue(node, "text", string.Empty);
			this.Link = ParseJSONValue(node, "link", string.Empty);
			this.ToTime = ParseJSONValue<double>(node, "to_time", 0);

			// Only STORE, BATTLECOIN and EVENTCOIN fill sub-models. Every other type, including
			// values not listed here, leaves ShopItemCard, ShopItemEvent and EventCoin null.
			switch (this.NotificationEventType)
			{
				case NotificationEventTypes.TERM:
				case NotificationEventTypes.TIME:
				case NotificationEventTypes.WEEK:
				case NotificationEventTypes.QUEST:
				case NotificationEventTypes.TOWER:
				case NotificationEventTypes.COLOSSEUM:
				case NotificationEventTypes.CUP_COLOSSEUM:
				case NotificationEventTypes.CUP:
				case NotificationEventTypes.BWMATCH:
					break;
				case NotificationEventTypes.STORE:
					this.ShopItemEvent = new ShopItemEventModel(node);
					break;
				case NotificationEventTypes.BATTLECOIN:
					this.ShopItemCard = new ShopItemCardModel(node);
					break;

				// EVENTCOIN is the only type that fills two models from the same node.
				case NotificationEventTypes.EVENTCOIN:
					this.ShopItemCard = new ShopItemCardModel(node);
					this.EventCoin = new EventCoinModel(node);
					break;

				case NotificationEventTypes.CLASS_MATCH:
				case NotificationEventTypes.MISSION:
					break;
			}
		}
	}
}
