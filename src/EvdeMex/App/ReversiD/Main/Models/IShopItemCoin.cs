/*
 * A coin shop item with an amount, a short name, and a label built from a given count.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IShopItemCoin  : IShopItem
	{
		int Amount{ get; }
		string ShortName{ get; }
		string GetShortNameWithAmount( int count );
	}
}
