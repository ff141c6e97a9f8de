/*
 * A stored card deck with an ID, save time, comment, favorite flag, leader card and deck master.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IStockDeck : ICardDeck
	{
		int Id{ get; }
		double SaveTime{ get; }
		string Comment{ get; }
		bool Favorite{ get; }
		ICard LeaderCard{ get; }
		DeckMaster DeckMaster{ get; }
	}
}
