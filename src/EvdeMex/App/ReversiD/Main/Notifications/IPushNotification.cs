/*
 * Describes a push notification by ID, description, user-push flag and launch-time flag.
 */
namespace EvdeMex.App.ReversiD.Main.Notifications
{
	public interface IPushNotification
	{
		bool AtLaunch { get; } // 起動時に実行する？
		string PushId{ get; }
		string Description{ get; }
		bool IsUserPush{ get; }

	}
}
