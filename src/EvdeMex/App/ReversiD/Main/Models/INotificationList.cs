
/*
 * Exposes only a shared notification status for a list of notifications.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INotificationList
	{
		INotificationStatus Status{ get; }
	}
}
