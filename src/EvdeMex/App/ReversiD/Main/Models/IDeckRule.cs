/*
 * Extends the battle rule contract with deck constraints: a deck cost, an official-rule flag, a
 * target deck master, and checks on which deck masters are valid or needed.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IDeckRule : IBattleRule
	{
		int DeckCost{ get; }
		bool IsOfficialRule{ get; }
		DeckMaster TargetDeckMaster{ get; }
		bool IsExistAnyDeckMasterState{ get; }
		bool IsExistNeedDeckMasters{ get; }
		bool IsValidDeckMaster( DeckMaster deckMaster );
		bool IsNeedDeckMaster( DeckMaster deckMaster );
	}
	
}
