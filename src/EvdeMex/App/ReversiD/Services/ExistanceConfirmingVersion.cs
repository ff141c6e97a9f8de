/*
 * Two existence-check modes: HeartBeat is 1, so OpponentLiveStatus implicitly becomes 2.
 */
namespace EvdeMex.App.ReversiD.Services
{
	public enum ExistanceConfirmingVersion
	{
		HeartBeat = 1,
		OpponentLiveStatus
	}
}
