/*
 * Groups a notification's status, its card, the cards required for evolution, and a list of
 * notification events.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INotificationDetail
	{
		INotificationStatus Status{ get; }
		INotificationCard Card{ get; }
		List<IMetaCard> RequiredEvolutionCards{ get; }
		List<INotificationEvent> Events{ get; }
	}
}
