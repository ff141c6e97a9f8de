
/*
 * Names commands by explicit codes 0 to 12, from debugging and preparing through turns, chat,
 * echo, state queries and invites.
 */
namespace EvdeMex.App.ReversiD.Services
{
	public enum CommandType
	{
		DEBUGGING			= 0,
		PREPARING			= 1,
		STARTING			= 2,
		TURN_START_SYNC		= 3,
		PLACED_PIECE		= 4,
		I_TIME_OUT			= 5,
		DECK_NO				= 6,
		CHAT				= 7,
		BEAT_ECHO			= 8,
		GET_STATE			= 9,//生存状態
		RETURN_STATE		= 10,
		OPPONENT_LIVE_STATUS = 11,
		ACCEPT_INVITE		= 12
	}
	
}
