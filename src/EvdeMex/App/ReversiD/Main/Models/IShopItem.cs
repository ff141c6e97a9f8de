/*
 * Describes a shop item with its base and current goods ID, price and end time, remaining count,
 * sale-state flags, and a class restriction given as a needed point, class ID and name.
 * Purchasable is judged against a unix time the caller passes in.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IShopItem
	{
		ShopItemType GetItemType();
		string Name{ get; }
		int GoodsId{ get; }
		int CurrentGoodsId{ get; }
		int Price{ get; }
		int CurrentPrice{ get; }
		double FromTime{ get; }
		double ToTime{ get; }
		double CurrentToTime{ get; }
		int RemainCount{ get; }
		bool NotificationEnabled{ get; } // 通知対象か
		bool IsSaleState{ get; }
		bool IsSaleNow{ get; }
		bool IsSaleCloseFromOpenState{ get; } // 販売時間延長の為一旦クローズ状態(通知対象外)
		bool IsSaleOpenFromCloseState{ get; }//クローズ→オープン状態か(通知対象)
		int NeedClassPoint{ get; }
		ClassMatchId NeedClassId{ get; }
		string NeedClassName{ get; }
		bool ExistClassRestricted{ get; }
		void Purchased();
		bool Purchasable( double unixtime );
		void UpdateSaleInfo();
	}
}
