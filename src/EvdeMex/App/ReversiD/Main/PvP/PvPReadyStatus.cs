/*
 * Lists the results of getting ready for a PvP match: unknown, OK, connecting, a socket error,
 * then error codes grouped by the ERRORS_LIVE and ERRORS_PLAY prefixes, plus timeout and
 * invalid-status cases. Every member has an explicit value, running 0 to 21 in order.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.PvP
{
	public enum PvPReadyStatus
	{
		UNKNOWN					= 0,
		OK						= 1,
		CONNECTING  			= 2,
		SOCKET_ERROR			= 3,
		/// <summary>
		/// Codes 4 to 9 carry the ERRORS_LIVE prefix, and codes 10 to 19 carry the ERRORS_PLAY
		/// prefix.
		/// </summary>
		ERRORS_LIVE_AUTH_NOMEMID 					= 4,
		ERRORS_LIVE_AUTH_NODATA_SESSION 			= 5,
		ERRORS_LIVE_AUTH_INVALID_SESSIONDATA 		= 6,
		ERRORS_LIVE_NODATA_HAVE_ENOUGH_STAMINA 		= 7,
		ERRORS_LIVE_NODATA_STRENGTH 				= 8,
		ERRORS_LIVE_OFFLINE_RIVAL					= 9,
		ERRORS_PLAY_AUTH_NOMEMID 					= 10,
		ERRORS_PLAY_AUTH_NODATA_SESSION 			= 11,
		ERRORS_PLAY_AUTH_INVALID_SESSIONDATA 		= 12,
		ERRORS_PLAY_INVALID_RIVAL 					= 13,
		ERRORS_PLAY_OFFLINE_RIVAL 					= 14,
		ERRORS_PLAY_CREATEERROR 					= 15,
		ERRORS_PLAY_INVALID_ROOMID					= 16,
		ERRORS_PLAY_CLOSED_ROOM						= 17,
		ERRORS_PLAY_OVERCOUNT_ROOM					= 18,
		ERRORS_PLAY_ALREADYENTER_ROOM				= 19,
		ERRORS_PVP_TIMEOUT							= 20,
		ERRORS_INVALID_STATUS						= 21,
	}
}
