/*
 * Wraps a coin-type shop item (gold, reverse coin or battle coin) whose item type is given by the
 * caller rather than read from JSON.
 */
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

using Parse = EvdeMex.App.ReversiD.Common.Models.AppModel;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopItemCoinModel : AbstractShopItemModel, IShopItemCoin
	{
		public ShopItemCoinModel(JSONNode node, ShopItemType itemType)
		{
			// Must be stored before Parse, which picks the display name by this type.
			mItemType = itemType;
			Parse (node);
		}
		
		/** auto property反映済み */
		public int Amount { get; private set; }
		public string ShortName {get; private set;}

		/** ショートネーム＋個数を返す */
		public string GetShortNameWithAmount(int count)
		{
			// Multiplies by the pack amount: with Amount 100, count 3 appends 300.
			return ShortName + "×" + (count * Amount);
		}
		
		/**  継承と上書き */
		public override ShopItemType GetItemType()
		{
			return mItemType;
		}
		
		/* ** private ** */
		private void Parse(JSONNode node)
		{
			/* >>  INTERFACE.json > info の下 */
			ParseShopItem (node);
			Amount = AppModel.ParseJSONValue<int>(node, "amount", 0);
			
			switch(mItemType) {
				case ShopItemType.GOLD:      Name = "金幣"; break;
				case ShopItemType.BATTLE_COIN: Name = "對戦幣"; break;
				case ShopItemType.REVERSE_COIN:  Name = "逆轉幣"; break;
				default: break;
			}
			
			// ShortName keeps the bare name; Name then gets "×" and the pack amount appended, e.g.
			// Amount 50 adds "×50".
			ShortName = Name;
			if (Name != null) Name = Name + "×" + Amount;
		}
		private ShopItemType mItemType;
	}
}
