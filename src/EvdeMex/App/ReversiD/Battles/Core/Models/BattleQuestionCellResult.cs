/*
 * Holds one question-cell placement outcome: a 1-based column and row plus the Reason, all
 * assigned by the constructor.
 */
using EvdeMex.App.ReversiD.Common;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleQuestionCellResult
    {
        // 1オリジン
        public int X;
        public int Y;
        public Reason Reason;

        public BattleQuestionCellResult(int x, int y, Reason reason)
        {
            this.X = x;
            this.Y = y;
            this.Reason = reason;
        }
    }
}
