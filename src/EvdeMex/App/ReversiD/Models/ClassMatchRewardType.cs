/*
 * Reward kinds for class matches, with Undifined as the zero default.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Models
{
	public enum ClassMatchRewardType
	{
		Undifined = 0,
		CLASSUP = 1,
		MASTER = 2,
		STOCK = 3,
	}
}
