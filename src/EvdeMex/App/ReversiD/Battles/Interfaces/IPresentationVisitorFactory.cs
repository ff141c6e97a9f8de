/*
 * Creates presentation visitors for a pass, a draw, a piece placement or a clock bomb traverse.
 * Draw and placement also take flip lines, and the clock bomb variant takes a pass flag instead of
 * a context.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IPresentationVisitorFactory
	{
		IPresentationVisitor Create_For_Pass(TraverseContext context, int waveId, bool isPlayersTurn);
		IPresentationVisitor CreateForDraw (TraverseContext context, int waveId, bool isPlayersTurn, IFlipLines fList);
		IPresentationVisitor CreateForPutPiece (TraverseContext context, int waveId, bool isPlayersTurn, IFlipLines fList);
		IPresentationVisitor Create_For_ClockBombTraverse(int waveID, bool isPlayersTurn, bool isPassTraverse);
	}
}
