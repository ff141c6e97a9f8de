/*
 * Reports set, limit and rest counts for notifications, plus a limit flag.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INotificationStatus
	{
		int SetCount{ get; }
		int LimitCount{ get; }
		int RestCount{ get; }
		bool IsLimit{ get; }
	}
}
