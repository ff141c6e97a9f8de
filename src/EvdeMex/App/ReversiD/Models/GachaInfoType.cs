/*
 * Gacha info kinds numbered from 1: OTHER, CERTAINTY_A and CERTAINTY_S.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public enum GachaInfoType
	{
		OTHER = 1,
		CERTAINTY_A = 2,
		CERTAINTY_S = 3,
	}
}
