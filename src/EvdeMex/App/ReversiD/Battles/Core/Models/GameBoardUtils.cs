/*
 * Classifies grid positions on the COLS×ROWS board as corners, non-corner edges, edges whose whole
 * border line is still empty, or cells touching a corner. Only IsEmptyEdge reads a board, through
 * GameBoardModel's range-checked indexer. The other tests depend on coordinates alone and take the
 * board size from GameBoardModel's constants.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class GameBoardUtils
    {
        public GameBoardUtils()
        {
        }

        /// <summary>
        /// 指定されたcolumn、rowが角がどうかを返す
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <returns>角ならtrue</returns>
        internal static bool IsCorner(int col, int row)
        {
            // On a 6×6 board these are (0,0), (5,0), (0,5) and (5,5).
            if (col == 0 && row == 0)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1 && row == 0)
            {
                return true;
            }

            if (col == 0 && row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1 && row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定されたcolumn、rowが縁かどうかを返す
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <returns>縁ならtrue</returns>
        internal static bool IsEdge(int col, int row)
        {
            // Corners are excluded first, so (0,0) is not an edge while (0,3) is.
            if (IsCorner(col, row))
            {
                return false;
            }

            if (col == 0)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1)
            {
                return true;
            }

            if (row == 0)
            {
                return true;
            }

            if (row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定されたcolumn、rowが空の縁かどうかを返す
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <returns>空の縁ならtrue</returns>
        internal static bool IsEmptyEdge(GameBoardModel gameBoard, int col, int row)
        {
            bool isEdge = IsEdge(col, row);
            if (!isEdge)
            {
                return isEdge;
            }
            // Because corners are already excluded, the position lies on exactly one border and
            // only one of the two loops runs. That loop requires every cell of the border line,
            // corners included, to be empty; for example, (0,3) counts only if all six cells of
            // column 0 are empty.
            if (col == 0 || col == GameBoardModel.COLS - 1)
            {
                for (var j = 0; j < GameBoardModel.ROWS; j++)
                {
                    isEdge = isEdge && gameBoard[col, j].IsEmpty;
                }
            }
            if (row == 0 || row == GameBoardModel.ROWS - 1)
            {
                for (var i = 0; i < GameBoardModel.COLS; i++)
                {
                    isEdge = isEdge && gameBoard[i, row].IsEmpty;
                }
            }
            return isEdge;
        }

        /// <summary>
        /// 指定されたcolumn、rowが角の周りかかどうかを返す
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <returns>角の周りならtrue</returns>
        internal static bool IsCornerAround(int col, int row)
        {
            // Marks the three cells touching each corner, twelve in all on a 6×6 board. For (0,0)
            // these are (0,1), (1,0) and (1,1), and for (0,5) they are (0,4), (1,5) and (1,4).
            if (col == 0)
            {
                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }
            else if (col == 1)
            {
                if (row == 0) return true;
                if (row == 1) return true;
                if (row == GameBoardModel.ROWS - 1) return true;
                if (row == GameBoardModel.ROWS - 2) return true;
            }
            else if (col == GameBoardModel.COLS - 1)
            {
                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }
            else if (col == GameBoardModel.COLS - 2)
            {
                if (row == 0) return true;
                if (row == 1) return true;
                if (row == GameBoardModel.ROWS - 1) return true;
                if (row == GameBoardModel.ROWS - 2) return true;
            }

            return false;
        }
    }
}
