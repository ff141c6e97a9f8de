/*
 * Describes one notification event: its type, text, link, end time, shop item card and event coin.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INotificationEvent
	{
		NotificationEventTypes NotificationEventType{ get; }
		string Text{ get; }
		string Link{ get; }
		double ToTime{ get; }
		ShopItemCardModel ShopItemCard{ get; }
		EventCoinModel EventCoin{ get; }
	}
}
