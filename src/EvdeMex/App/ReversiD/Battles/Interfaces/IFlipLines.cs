/*
 * Describes the result of placing a piece: the flipped cells, the head and the tails of the lines,
 * each flip line and a trap flag.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IFlipLines
	{
		bool HasTrap {get;}
		List<ICell> Flips {get;}
		ICell Head { get; }
		IEnumerable<ICell> Tails { get; }
		bool IsEmpty { get;}

		List<ICell> AllCells { get; }
		List<IFlipLine> Lines { get; }

		void RegisterHead(ICell head);
	}
}
