/*
 * Connects the board model to its view. Initialize subscribes to the model's init event, sizes the
 * view to GameBoardModel.COLS by ROWS, and then has the model broadcast. The handler lays out
 * every cell in the view and places pooled pieces on owned cells. ReplaceGameBoard and Destroy
 * move or drop that single subscription.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Controlers
{
	public class GameBoardControler
	{
		private GameBoardModel boardModel;

		private GameBoardView boardView;

		public GameBoardControler(GameMaster gameMaster, GameBoardView boardView)
		{
			if (gameMaster != null && gameMaster.Board != null)
			{
				// The as-cast leaves boardModel null if Board is not a GameBoardModel. With a null
				// game master or board, both fields stay null.
				boardModel = gameMaster.Board as GameBoardModel;
				this.boardView = boardView;
			}
		}

		public void Initialize()
		{
			// Unsubscribing first keeps repeated calls from adding the handler twice, since
			// removing an absent handler does nothing.
			UnListenEvents();
			ListenEvents();
			boardView.Initialize(GameBoardModel.COLS, GameBoardModel.ROWS);
			// The broadcast comes last, so the handler is already subscribed and the view already
			// sized when it fires.
			boardModel.BroadcastBoardInitEvent();
		}

		internal void Destroy()
		{
			UnListenEvents();
			boardModel = null;
			boardView = null;
		}

		/// <summary>
		/// Moves the init handler to the new board and stores it as the model.
		/// </summary>
		public void ReplaceGameBoard(GameBoardModel newGameBoard)
		{
			boardModel.GameBoardInitHandler -= GameBoardInitHandler;
			newGameBoard.GameBoardInitHandler += GameBoardInitHandler;
			boardModel = newGameBoard;
		}

		private void ListenEvents()
		{
			boardModel.GameBoardInitHandler += GameBoardInitHandler;
		}

		private void UnListenEvents()
		{
			boardModel.GameBoardInitHandler -= GameBoardInitHandler;
		}

		private void GameBoardInitHandler(object sender, GameBoardInitEventArgs e)
		{
			e.ChangedCells.AllCells.ForEach(delegate(ICell cell)
			{
				boardView.InitializeCell(cell.Col, cell.Row, cell.TribeBonus, cell.SpecialCellType, cell.SpecialCellOwner, cell is NullGameBoardCellModel, cell.IsCorner);
				// Cells with region 0 get no piece.
				if (cell.Region != 0)
				{
					GamePiece gamePiece = BattleObjectPool.PiecePool.New();
					gamePiece.Region = cell.Region;
					// Pieces on cells with a preset character are created inactive; all other
					// pieces show at once.
					gamePiece.gameObject.SetActive(cell.PresetCharacterIndex == 0);
					boardView[cell.Col, cell.Row].Piece = gamePiece;
				}
			});
		}
	}
}
