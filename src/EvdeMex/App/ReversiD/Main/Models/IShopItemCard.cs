/*
 * A shop item whose goods are the immutable card it exposes.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IShopItemCard  : IShopItem
	{
		ImmutableCardModel Card{ get; }
	}
}
