/*
 * An extension method that gives the display label for each ShopItemType. UNKNOWN yields a dash
 * placeholder.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

/// <summary>
/// メインゲーム定義クラス
/// </summary>
public static class MainDefinition
{
	public static string GetName(this ShopItemType type)
	{
		switch (type)
		{
			case ShopItemType.UNKNOWN:
				return " - ";
			case ShopItemType.CARD:
				return "棋";
			case ShopItemType.EVOITEM:
				return "進化道具";
			case ShopItemType.EVENT:
				return "活動";
			case ShopItemType.REVERSE_COIN:
				return "逆轉幣";
			case ShopItemType.BATTLE_COIN:
				return "戰幣";
			case ShopItemType.GOLD:
				return "金幣";
			// Any value without a case falls back to the generic shop item label.
			default:
				return "商店道具";
		}
	}
}
