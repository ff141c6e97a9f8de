/*
 * Two board-related exception types that add nothing to Exception beyond the usual empty, message,
 * and message-plus-inner-exception constructors. One covers an out-of-range position and the other
 * an unavailable cell.
 */
using System;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public class GameBoardOverRangeException : Exception
	{
		public GameBoardOverRangeException()
		{
		}

		public GameBoardOverRangeException(string message)
			: base(message)
		{
		}

		public GameBoardOverRangeException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
	public class GameBoardUnavailableCellException : Exception
	{
		public GameBoardUnavailableCellException()
		{
		}

		public GameBoardUnavailableCellException(string message)
			: base(message)
		{
		}

		public GameBoardUnavailableCellException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
