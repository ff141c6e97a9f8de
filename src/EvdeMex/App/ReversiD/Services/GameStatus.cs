
/*
 * Game phases coded 0 to 5, from preparing and starting through to presentation.
 */
namespace EvdeMex.App.ReversiD.Services
{
	public enum GameStatus
	{
		DEBUGGING				= 0,
		PREPARING				= 1,
		STARTING				= 2,
		TURN_START_SYNCING		= 3,
		PUT_PIECE				= 4,
		PRESENTATION			= 5,
	}
}
