/*
 * Picks which presentation visitor runs for a pass, a draw, a piece placement or a clock bomb
 * traversal. Pass, draw and put-piece return null for any context other than NORMAL, so callers
 * must handle null; the clock bomb method takes no context and always builds a visitor.
 */
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Bridge;

namespace EvdeMex.App.ReversiD.Battles.Factories
{
	public class StandardPresentationVisitorFactory : IPresentationVisitorFactory
	{
		public StandardPresentationVisitorFactory() {}

	    // パス演出用のPresentationVisitorを生成
        public IPresentationVisitor Create_For_Pass(TraverseContext context, int waveId, bool isPlayersTurn)
        {
            // Pass uses the standard visitor with no flip lines and false as the last flag.
            return (context==TraverseContext.NORMAL) ? new PresentationVisitor(waveId, null, isPlayersTurn, false) : null;
        }

        public IPresentationVisitor CreateForDraw(TraverseContext context, int waveId, bool isPlayersTurn, IFlipLines fList) {
			if (context != TraverseContext.NORMAL) {
				return null;
			}
			// First-play and how-to-battle modes win over the quest tutorial check; the standard
			// visitor is used only when neither applies.
			if (ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle)
			{
				return new FirstPlayPresentationVisitor(waveId, fList, isPlayersTurn, true);
			}
			else if (MainBattleBridge.NeedQuestTutorial())
			{
				return new TutorialPresentationVisitor(waveId, fList, isPlayersTurn, true);
			}
		    else
		    {
				return new PresentationVisitor(waveId, fList, isPlayersTurn, true);
		    }
		}

		public IPresentationVisitor CreateForPutPiece(TraverseContext context, int waveId, bool isPlayersTurn, IFlipLines fList) {
			if (context != TraverseContext.NORMAL) {
				return null;
			}
			if (ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle)
			{
				// Same selection as CreateForDraw, except each visitor gets false as its last flag
				// where the draw path passes true.
				return new FirstPlayPresentationVisitor(waveId, fList, isPlayersTurn, false);
			}
			else if (MainBattleBridge.NeedQuestTutorial())
			{
				return new TutorialPresentationVisitor(waveId, fList, isPlayersTurn, false);
			}
		    else
		    {
				return new PresentationVisitor(waveId, fList, isPlayersTurn, false);
			}
		}
        // クロックボム演出用のPresentationVisitorを生成
        public IPresentationVisitor Create_For_ClockBombTraverse(int waveID, bool isPlayersTurn, bool isPassTraverse)
        {
			return new ClockBombPresentationVisitor(waveID, isPlayersTurn, isPassTraverse);
        }


	}
}
