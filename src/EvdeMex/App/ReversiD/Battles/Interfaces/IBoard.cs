using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// インタフェース：盤面
	/// </summary>
	public interface IBoard
	{
		IEnumerable<ICell> AllCells { get; }
		IEnumerable<ICell> FilledCells { get; }

		/// <summary>
		/// Cell lookup by location; the indexer does the same by column and row.
		/// </summary>
		ICell GetCellByLocation(ILocation location);

		/// <summary>
		/// Returns a count of neighbouring cells that match both the region and the tribe.
		/// </summary>
		int DetectAroundCellWithCondition(ILocation location, Region region, Tribe tribe);

		bool HasPuttableCell(Region region);

		/// <summary>
		/// Puttable cells are per region, because a cell legal for one side may not be for the
		/// other.
		/// </summary>
		List<ICell> PuttableCells(Region region);

		/// <summary>
		/// ピースを置いたさいの情報を返す
		/// </summary>
		/// <returns>The piece.</returns>
		/// <param name="region">Region.</param>
		/// <param name="col">Col.</param>
		/// <param name="row">Row.</param>
		IFlipLines TestPuttingPiece(Region region, int col, int row);

		List<ICell> GetRegionCells(Region region);

		/// <summary>
		/// Whether the region owns the whole board.
		/// </summary>
		bool CompleteOccupation(Region region);
		bool HasPresetCharacterIndexes { get; }
		/// <summary>
		/// Initialize the specified boardId.
		/// </summary>
		/// <param name="boardId">Board identifier.</param>
		void Initialize(string boardId);

		/// <summary>
		/// ピースを置く
		/// </summary>
		/// <returns>The piece.</returns>
		/// <param name="region">Region.</param>
		/// <param name="card">Card.</param>
		/// <param name="col">Col.</param>
		/// <param name="row">Row.</param>
		IFlipLines PutPiece(Region region, IBattleCard card, int col, int row);

		/// <summary>
		/// Clone this instance.
		/// </summary>
		IBoard Clone();

		/// <summary>
		/// Fixes the reference.
		/// </summary>
		/// <param name="allCards">All cards.</param>
		void FixReference(IEnumerable<IBattleCard> allCards);
		/// <summary>
		/// Character indexes preset for the given board id; HasPresetCharacterIndexes tells whether
		/// any exist.
		/// </summary>
		int[] PresetCharacterIndexes(string boardId);

		ICell this [int col, int row]{ get; }
	}
}
