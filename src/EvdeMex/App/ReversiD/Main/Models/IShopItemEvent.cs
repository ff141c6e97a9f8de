/*
 * A shop item that is also tribe-filterable and carries a battle, a duration, a close time and
 * purchase-state checks.
 */
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IShopItemEvent  : IShopItem, ITribeFilterable
	{
		double CloseTime{ get; }
		string BattleId{ get; }
		string BattleName{ get; }
		int Duration{ get; }
		string TitleForAlert{ get; }
		bool IsPurchasedAndValid();
		bool IsNotPurchasedAndOutOfSchedule();
	}
}
