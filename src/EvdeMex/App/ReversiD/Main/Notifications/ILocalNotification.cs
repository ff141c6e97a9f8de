/*
 * A local notification with a push ID, conditional registration, and an unregister call that
 * returns a bool.
 */
namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public interface ILocalNotification
	{
		string pushId{ get; }
		void RegisterIfRequired();
		bool Unregister();
	}
}
