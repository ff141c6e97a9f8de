/*
 * Extends a meta card with the time its notification was set and a registered flag.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INotificationCard : IMetaCard
	{
		double SetNotificationTime{ get; }
		bool IsNotificationRegistered{ get; }
	}
	
}
