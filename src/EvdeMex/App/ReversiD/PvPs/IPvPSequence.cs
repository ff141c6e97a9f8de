/*
 * Defines the coroutine steps of a networked PvP game. Each step takes a PvPPlayConnection and
 * reports back through callbacks instead of return values. Preparing and starting messages each
 * have a send step and an accept step, and the accept steps also take a callback for an opponent
 * who disconnects. Turns are split into the owner's side, which has input, timeout and accept
 * callbacks, and the opponent's side. PvPInfoMessage2 is what the starting accept step hands back:
 * a battle number, win streaks, rankings, team names and a stamp node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Services;

namespace EvdeMex.App.ReversiD.PvPs
{
	public interface IPvPSequence
	{
		IEnumerator Game_TurnOwner(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_allowInput, Func<IPlaceCommand> timeout, Action callback_acceptPutPiece, Action callback_acceptTimeout);
		IEnumerator Game_Opponent(PvPPlayConnection playServer, IPlaceCommand cmd);

		IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);
		IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent);
		IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);
		IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent);

		void Destroy();
	}
	

	public struct PvPInfoMessage2 {
		public string _battleNo;
		public int _hostContinuousWinCount;
		public int _guestContinuousWinCount;
		public int _hostRanking;
		public int _guestRanking;
		public string _bwOwnerTeam;
		public string _bwOpponentTeam;
		public string _blackTeamName;
		public string _whiteTeamName;
		public string _stampNode;
	}
}
