using System.Collections;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// The presentation of a turn of the first play and the how-to battle: a turn as usual, the
    /// guide's lines coming between its steps.
    /// </summary>
    public class FirstPlayPresentationVisitor : PresentationVisitor
    {
        public FirstPlayPresentationVisitor(int waveId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase)
            : base(waveId, fList, isPlayersTurn, isDrawPhase)
        {
        }
    }

    /// <summary>
    /// The screens of the first play.
    /// </summary>
    public static class FirstPlayUIPresentation
    {
        /// <summary>
        /// The end of the opening battle of the first play.
        /// </summary>
        public static IEnumerator OpeningBattleEnd()
        {
            return Routine2.Wait(0.5f);
        }
    }
}
