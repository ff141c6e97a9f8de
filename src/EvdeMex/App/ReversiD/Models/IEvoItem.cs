/*
 * A shop item for evolution with a type, string ID, count, before/after reward count, sale price,
 * rarity and special flag.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Models
{
	public interface IEvoItem : IShopItem
	{
		EvolutionItemType Type{ get; }
		string Id{ get; }
		int Count{ get; }
		ImmutableBeforeAfterModel<int> RewardCount{ get; }
		int SalePrice{ get; }
		int Rarity{ get; }
		bool IsSpecial { get; }
	}
}
